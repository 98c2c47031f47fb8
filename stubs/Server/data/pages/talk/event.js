// Stand-in for an event talk script: a few lines, one choice, the event points shown, the end.
s_talks.event = function (jo) {
	send([{ command: "fadein" },
		{ command: "text", icon: jo.chara, str: "The festival has started. Will you help me get ready?" },
		{ command: "sel2", icon: jo.chara, question: "Will you help?", answer: ["Of course.", "Maybe later."] }], function (res) {
		send([{ command: "text", icon: jo.chara, str: res.select == 0 ? "Thank you! Here are your points." : "Then take these points anyway." },
			{ command: "dispEventResult" },
			{ command: "end" }]);
	});
};
