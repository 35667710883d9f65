// Stand-in for the BusinessObjects Enterprise platform: the CMS query language over the repository's objects.
// SELECT [TOP n] props FROM tables [WHERE condition] [ORDER BY prop [ASC|DESC], ...], with =, !=, <>, <, >, <=, >=,
// IN (...), LIKE, AND, OR, NOT, brackets and dotted names of nested properties. Every property of a matching object
// is returned, whatever the select list names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace CrystalDecisions.Enterprise
{
	/// <summary>
	/// Turns the query text into tokens and then into a predicate over property bags. It scans the
	/// repository records whose table is named after FROM and keeps those the predicate accepts.
	/// Matches are sorted by the ORDER BY keys, ties keeping their scan order, and then cut to TOP.
	/// The count before that cut is returned through resultCount.
	/// </summary>
	internal class QueryEngine
	{
		private readonly Repository repository;
		private List<string> tokens;
		private int pos;

		public QueryEngine(Repository repository) { this.repository = repository; }

		public List<Properties> Run(string query, out int resultCount)
		{
			tokens = Tokenize(query);
			pos = 0;
			Expect("SELECT");
			// With no TOP, every match is returned here, while the CMS caps a query without TOP at
			// 1000 objects.
			int top = int.MaxValue;
			if (IsWord("TOP")) { pos++; top = int.Parse(Next()); }
			while (pos < tokens.Count && !IsWord("FROM")) pos++;
			Expect("FROM");
			List<string> tables = new List<string>();
			while (pos < tokens.Count && !IsWord("WHERE") && !IsWord("ORDER"))
			{
				string t = Next();
				if (t != ",") tables.Add(t.ToUpperInvariant());
			}
			Func<Properties, bool> where = p => true;
			if (IsWord("WHERE")) { pos++; where = ParseOr(); }
			List<KeyValuePair<string, bool>> order = new List<KeyValuePair<string, bool>>();
			if (IsWord("ORDER"))
			{
				pos++; Expect("BY");
				while (pos < tokens.Count)
				{
					string prop = Next();
					if (prop == ",") continue;
					bool desc = false;
					if (IsWord("DESC")) { desc = true; pos++; } else if (IsWord("ASC")) pos++;
					order.Add(new KeyValuePair<string, bool>(prop, desc));
				}
			}
			if (pos < tokens.Count) throw new BusinessObjects.Enterprise.Exception.SDKException("Query syntax error near '" + tokens[pos] + "': " + query);

			List<Properties> found = new List<Properties>();
			foreach (Repository.Record r in repository.Records)
			{
				if (!tables.Contains(r.Table)) continue;
				Properties p = repository.WithPath(r);
				if (where(p)) found.Add(p);
			}
			if (order.Count > 0)
			{
				Properties[] arr = found.ToArray();
				int[] idx = new int[arr.Length];
				for (int i = 0; i < idx.Length; i++) idx[i] = i;
				Array.Sort(idx, (a, b) =>
				{
					foreach (KeyValuePair<string, bool> o in order)
					{
						int c = Compare(Lookup(arr[a], o.Key), Lookup(arr[b], o.Key));
						if (c != 0) return o.Value ? -c : c;
					}
					return a.CompareTo(b);
				});
				found = new List<Properties>();
				foreach (int i in idx) found.Add(arr[i]);
			}
			resultCount = found.Count;
			if (found.Count > top) found.RemoveRange(top, found.Count - top);
			return found;
		}

		#region parser
		private static List<string> Tokenize(string q)
		{
			List<string> list = new List<string>();
			int i = 0;
			while (i < q.Length)
			{
				char c = q[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				if (c == '\'' || c == '"')
				{
					StringBuilder sb = new StringBuilder("'");
					i++;
					while (i < q.Length)
					{
						if (q[i] == c && i + 1 < q.Length && q[i + 1] == c) { sb.Append(c); i += 2; continue; }
						if (q[i] == '\\' && i + 1 < q.Length) { sb.Append(q[i + 1]); i += 2; continue; }
						if (q[i] == c) { i++; break; }
						sb.Append(q[i++]);
					}
					list.Add(sb.ToString());
					continue;
				}
				if ("(),".IndexOf(c) >= 0) { list.Add(c.ToString()); i++; continue; }
				if ("=<>!".IndexOf(c) >= 0)
				{
					int s = i++;
					while (i < q.Length && "=<>".IndexOf(q[i]) >= 0) i++;
					list.Add(q.Substring(s, i - s));
					continue;
				}
				int st = i;
				while (i < q.Length && !char.IsWhiteSpace(q[i]) && "(),=<>!'\"".IndexOf(q[i]) < 0) i++;
				list.Add(q.Substring(st, i - st));
			}
			return list;
		}

		private bool IsWord(string w) { return pos < tokens.Count && string.Equals(tokens[pos], w, StringComparison.OrdinalIgnoreCase); }
		private string Next() { if (pos >= tokens.Count) throw new BusinessObjects.Enterprise.Exception.SDKException("Query ends too early"); return tokens[pos++]; }
		private void Expect(string w) { if (!IsWord(w)) throw new BusinessObjects.Enterprise.Exception.SDKException("Query syntax error: " + w + " expected"); pos++; }

		private Func<Properties, bool> ParseOr()
		{
			Func<Properties, bool> left = ParseAnd();
			while (IsWord("OR")) { pos++; Func<Properties, bool> l = left, r = ParseAnd(); left = p => l(p) || r(p); }
			return left;
		}

		private Func<Properties, bool> ParseAnd()
		{
			Func<Properties, bool> left = ParseNot();
			while (IsWord("AND")) { pos++; Func<Properties, bool> l = left, r = ParseNot(); left = p => l(p) && r(p); }
			return left;
		}

		private Func<Properties, bool> ParseNot()
		{
			if (IsWord("NOT")) { pos++; Func<Properties, bool> inner = ParseNot(); return p => !inner(p); }
			if (IsWord("(")) { pos++; Func<Properties, bool> inner = ParseOr(); Expect(")"); return inner; }
			string left = Next();
			if (IsWord("("))
			{
				// a function such as IsAllowed(user, right): rights are not kept by the stand-in, so it holds
				pos++;
				while (!IsWord(")")) Next();
				pos++;
				return p => true;
			}
			bool negate = false;
			if (IsWord("NOT")) { negate = true; pos++; }
			if (IsWord("IN"))
			{
				pos++; Expect("(");
				List<string> values = new List<string>();
				while (!IsWord(")")) { string v = Next(); if (v != ",") values.Add(v); }
				pos++;
				return p =>
				{
					object lv = Operand(p, left);
					if (lv == null) return false;
					foreach (string v in values) if (Compare(lv, Operand(p, v)) == 0) return !negate;
					return negate;
				};
			}
			if (IsWord("LIKE"))
			{
				pos++;
				string pattern = Literal(Next());
				Regex rx = new Regex("^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				return p => { object lv = Operand(p, left); return lv != null && rx.IsMatch(Convert.ToString(lv, CultureInfo.InvariantCulture)) != negate; };
			}
			if (IsWord("IS"))
			{
				pos++;
				bool not = IsWord("NOT"); if (not) pos++;
				Expect("NULL");
				return p => (Operand(p, left) == null) != not;
			}
			string op = Next();
			string right = Next();
			return p =>
			{
				object lv = Operand(p, left), rv = Operand(p, right);
				if (lv == null || rv == null) return op == "!=" || op == "<>" ? (lv == null) != (rv == null) : false;
				int c = Compare(lv, rv);
				switch (op)
				{
					case "=": return c == 0;
					case "!=": case "<>": return c != 0;
					case "<": return c < 0;
					case ">": return c > 0;
					case "<=": return c <= 0;
					case ">=": return c >= 0;
				}
				throw new BusinessObjects.Enterprise.Exception.SDKException("Unknown operator " + op);
			};
		}
		#endregion

		#region values
		private static string Literal(string token) { return token.StartsWith("'") ? token.Substring(1) : token; }

		// A token is a literal (quoted, a number, true/false) or the name of a property of the object.
		private static object Operand(Properties p, string token)
		{
			if (token.StartsWith("'")) return token.Substring(1);
			double d;
			if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
			if (string.Equals(token, "true", StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(token, "false", StringComparison.OrdinalIgnoreCase)) return false;
			return Lookup(p, token);
		}

		/// <summary>The value of a property, following dotted names into nested bags.</summary>
		internal static object Lookup(Properties p, string name)
		{
			string[] parts = name.Split('.');
			Property prop = null;
			foreach (string part in parts)
			{
				if (p == null) return null;
				prop = p[part];
				if (prop == null) return null;
				p = prop.IsBag ? prop.Properties : null;
			}
			return prop == null || prop.IsBag ? null : prop.Value;
		}

		/// <summary>Compares two values as numbers, dates, booleans or text (without case), as both allow.</summary>
		internal static int Compare(object a, object b)
		{
			if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
			double da, db;
			// a long is the ticks of a time (SI_UPDATE_TS) when the other side is a date
			if (a is long && !ToNumber(b, out db)) a = new DateTime((long)a, DateTimeKind.Utc);
			if (b is long && !ToNumber(a, out da)) b = new DateTime((long)b, DateTimeKind.Utc);
			if (ToNumber(a, out da) && ToNumber(b, out db)) return da.CompareTo(db);
			DateTime ta, tb;
			if ((a is DateTime || b is DateTime) && ToDate(a, out ta) && ToDate(b, out tb)) return ta.CompareTo(tb);
			if (a is bool || b is bool)
			{
				bool ba, bb;
				if (ToBool(a, out ba) && ToBool(b, out bb)) return ba.CompareTo(bb);
			}
			return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
		}

		private static bool ToNumber(object o, out double d)
		{
			d = 0;
			if (o is bool || o is DateTime) return false;
			if (o is string) return double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			try { d = Convert.ToDouble(o, CultureInfo.InvariantCulture); return true; } catch (Exception) { return false; }
		}

		private static bool ToBool(object o, out bool b)
		{
			b = false;
			if (o is bool) { b = (bool)o; return true; }
			string s = Convert.ToString(o, CultureInfo.InvariantCulture);
			if (s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) { b = true; return true; }
			return s == "0" || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase);
		}

		// CMS dates are written 'yyyy.MM.dd.HH.mm.ss' (UTC) in queries.
		private static bool ToDate(object o, out DateTime t)
		{
			if (o is DateTime) { t = (DateTime)o; return true; }
			string s = Convert.ToString(o, CultureInfo.InvariantCulture);
			return DateTime.TryParseExact(s, new string[] { "yyyy.MM.dd.HH.mm.ss", "yyyy.MM.dd" }, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t)
				|| DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t);
		}
		#endregion
	}
}
