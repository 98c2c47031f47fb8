// Stand-in for the tutorial scripts: a guide line for each step; the talk steps play on the commu screen.
var s_tutoTalks = { 110: true, 610: true, 810: true };

s_coms.tutorial_step = function (jo) {
	if (s_tutoTalks[jo.no]) {
		send([{ command: "fadein" }, { command: "text", str: "Welcome! Let's get started." }, { command: "end" }]);
	} else {
		send([{ command: "fadein" }, { command: "setGuide", text: "Tutorial step " + jo.no + "." },
			{ command: "ttEnd", script: "tutorial" + jo.no, tag: "next" }]);
	}
};

s_coms.tutorial_tag = function (jo) {
	send([{ command: "ttEnd", script: jo.script, tag: "next" }]);
};
