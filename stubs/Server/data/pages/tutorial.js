// Stand-in for the tutorial scripts: each step's lines and the commands its screen waits on (by step; the quest list's
// steps 500 and 510 play none). ttEnd keeps where the script goes on (a battle's result), ttNext finishes the step and
// goes to the next one's screen; the talks end as talks do ("end"), which finishes their step. A step's screen turns its
// buttons off; the guide turns on the one it names (setBtnCtrl, by the object's name).
function guide(text, button) {
	return [{ command: "setGuide", text: text }].concat(button ? [{ command: "setBtnCtrl", name: button, on: true }] : []);
}

function talk(text) {
	return [{ command: "fadein" }, { command: "text", str: text }, { command: "end" }];
}

var s_tutoSteps = {
	100: guide("Your first battle! Tap your characters to attack.").concat([{ command: "ttEnd", script: "tutorial101", tag: "battle" }]),
	110: talk("Well fought! Let me show you around."),
	200: guide("This is my page. Here is a small thank-you gift.").concat([{ command: "ttNext" }]),
	300: guide("Your team: tap the members button.", "button_member"),
	310: guide("Tap a member to change it.", "001"),
	320: guide("Choose who takes the place.", "001"),
	330: guide("Now tap the member's card.", "001"),
	340: guide("Choose a card and tap OK.", "m_execut").concat([{ command: "ttEnd" }]),
	350: guide("Done: tap return.", "button_return"),
	360: guide("Tap return to go back to my page.", "button_return"),
	400: guide("Your team is ready. Now pick a quest.").concat([{ command: "ttNext" }]),
	520: guide("Choose a friend to fight beside you.", "001"),
	530: guide("All set: tap Go!", "m_GoBottan"),
	600: guide("Your first quest! Win it with your new team.").concat([{ command: "ttEnd", script: "tutorial601", tag: "battle" }]),
	610: talk("A fine win! Your friends want to talk to you."),
	700: guide("Talks bring you closer to your friends.").concat([{ command: "ttNext" }]),
	810: talk("Thanks for talking with me!"),
	900: [{ command: "fadein" }].concat(guide("That is all. Have fun!"), [{ command: "ttEnd" }]),
	// the screens' own first-visit guides, whose end turns the screen's buttons back on
	10200: guide("Power-up: choose a card, then the cards it takes in.").concat([{ command: "ttEnd" }]),
	10300: guide("Sale: choose the cards to sell.").concat([{ command: "ttEnd" }]),
	10400: guide("A card's detail: its level, skills and traits.").concat([{ command: "ttEnd" }]),
	10600: guide("A character's detail: its boosters add to its power.").concat([{ command: "ttEnd" }])
};

s_coms.tutorial_step = function (jo) {
	if (jo.no == 800) {
		// the select's characters on its stage as the commu select's: a tap on one (or its button) picks it, then the talk button
		s_coms.commu_select(jo, guide("Now tap the talk button."));
	} else {
		send(s_tutoSteps[jo.no] || []);
	}
};

// A battle's script goes on at its tags: the battle itself, then its result.
s_coms.tutorial_tag = function (jo) {
	if (jo.tag == "battle") {
		send([{ command: "ttEnd", script: jo.script, tag: "result" }]);
	} else {
		send(guide("You won!").concat([{ command: "ttEnd", script: jo.script, tag: "end" }]));
	}
};
