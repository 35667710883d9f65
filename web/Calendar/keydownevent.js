// The date-time control's keys: Escape closes the calendar window that a control opened.
document.onkeydown = function (e)
{
	e = e || window.event;
	if (e.keyCode == 27 && top.newWin && !top.newWin.closed)
		top.newWin.close();
};
