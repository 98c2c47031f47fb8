// Stand-in for a commu talk script: a few lines, one choice, the result to the server, the character's meters (its dp,
// then its exp and level, whose meter waits for the next button), the end.
s_talks.commu = function (jo) {
	send([{ command: "fadein" },
		{ command: "text", icon: jo.chara, str: "Oh, it's you. Do you have a minute?" },
		{ command: "sel2", icon: jo.chara, question: "What will you say?", answer: ["Sure!", "Sorry, I'm busy."] }], function (res) {
		send([{ command: "text", icon: jo.chara, str: res.select == 0 ? "Great, let's talk for a while." : "I see. Another time, then." },
			{ command: "sendResult", value: String(res.select) },
			{ command: "dereMeterUp" }, { command: "charaMeterUp", wait: true },
			{ command: "end" }]);
	});
};
