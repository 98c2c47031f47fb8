// Stand-in for the tutorial scripts: each step's lines and the commands its screen waits on.
// ttEnd keeps where the script goes on (a battle's result), ttNext finishes the step and goes to the next one's screen.
var s_tutoSteps = {
	100: [{ command: "setGuide", text: "Your first battle! Tap your characters to attack." },
		{ command: "ttEnd", script: "tutorial101", tag: "battle" }],
	110: [{ command: "fadein" }, { command: "text", str: "Well fought! Let me show you around." }, { command: "end" }],
	200: [{ command: "setGuide", text: "This is my page. Here is a small thank-you gift." }, { command: "ttNext" }]
};

s_coms.tutorial_step = function (jo) {
	send(s_tutoSteps[jo.no] || [{ command: "setGuide", text: "Tutorial step " + jo.no + "." }]);
};

// A battle's script goes on at its tags: the battle itself, then its result.
s_coms.tutorial_tag = function (jo) {
	if (jo.tag == "battle") {
		send([{ command: "ttEnd", script: jo.script, tag: "result" }]);
	} else {
		send([{ command: "setGuide", text: "You won!" }, { command: "ttEnd", script: jo.script, tag: "end" }]);
	}
};
