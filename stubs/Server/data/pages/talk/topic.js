// Stand-in for a comment talk script: the topic, one choice, the comment written, the end.
s_talks.topic = function (jo) {
	send([{ command: "fadein" },
		{ command: "text", icon: jo.chara, str: "Today's topic is: " + jo.title + "." },
		{ command: "sel2", icon: jo.chara, question: "Will you write a comment?", answer: ["Write one.", "Not now."] }], function (res) {
		if (res.select != 0) {
			send([{ command: "text", icon: jo.chara, str: "Maybe next time, then." }, { command: "end" }]);
			return;
		}
		send([{ command: "inputComment", title: jo.title, dlg_caption: "Comment", dlg_msg1: "Write your comment.", dlg_msg2: "" }], function (res) {
			var ok = res.data && res.data.result;
			send([{ command: "text", icon: jo.chara, str: ok ? "Thanks for your comment!" : "Never mind." }, { command: "end" }]);
		});
	});
};
