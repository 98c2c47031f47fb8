// Stand-in for a quest's story (talk=story&part=before|after): a picture loaded and shown over a background,
// a few lines, the fade-out, the end.
s_talks.story = function (jo) {
	var before = jo.part == "before";
	send([{ command: "loadPicture", url: "http://web.example/web/v22/banner_" + (before ? 0 : 1) + ".png", pid: "scene" },
		{ command: "bg", file: before ? "bg002" : "bg001" },
		{ command: "fadein" },
		{ command: "dispPicture", pid: "scene", x: 0, y: 120 },
		{ command: "text", str: before ? "The road is dark tonight. Stay close to me." : "We made it through. Let's head home." },
		{ command: "fadeout" },
		{ command: "end" }]);
};
