// Stand-in for an event's point talk (talk=point&chara=<id>&point=<points>): the event's telop, the points it was
// unlocked at, the end.
s_talks.point = function (jo) {
	send([{ command: "fadeinExCommu" },
		{ command: "text", icon: jo.chara, str: "You have gathered " + jo.point + " points! Thank you for helping out." },
		{ command: "end" }]);
};
