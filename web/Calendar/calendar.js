// The date-time control's calendar: the link of a control calls setDateField(text field, hidden field, language),
// then opens calendar.html, which calls setDate(year, month, day) on this window. The page's script gives
// L_DATE_PATTERN (the .NET short date pattern), L_MONTHS, L_DAYS, L_CALENDAR and L_TODAY.
var calDateField = null, calHiddenField = null, calLanguage = 'en';

function setDateField(textField, hiddenField, language)
{
	calDateField = textField;
	calHiddenField = hiddenField;
	calLanguage = language;
}

function doNothing()
{
}

function OnClickPopup()
{
}

function calPad(n)
{
	return (n < 10 ? '0' : '') + n;
}

// A date written in the page's pattern (d, dd, M, MM, yy, yyyy and separators).
function calFormat(year, month, day)
{
	return L_DATE_PATTERN.replace(/yyyy|yy|MM|M|dd|d/g, function (t)
	{
		switch (t)
		{
			case 'yyyy': return '' + year;
			case 'yy': return calPad(year % 100);
			case 'MM': return calPad(month);
			case 'M': return '' + month;
			case 'dd': return calPad(day);
			default: return '' + day;
		}
	});
}

// The date of the field (its hidden field holds yyyy.MM.dd), else today.
function getDate()
{
	var p = calHiddenField ? calHiddenField.value.split('.') : [];
	return p.length == 3 ? new Date(p[0], p[1] - 1, p[2]) : new Date();
}

// Sets the field to the day chosen in the calendar (month from 1).
function setDate(year, month, day)
{
	calDateField.value = calFormat(year, month, day);
	calHiddenField.value = year + '.' + calPad(month) + '.' + calPad(day);
}
