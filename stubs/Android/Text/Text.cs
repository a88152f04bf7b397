// Stand-in for Android.Text: input types, filters, watchers and spanned text as plain strings.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		TextVariationEmailAddress = 0x20,
		TextVariationPassword = 0x80,
		NumberVariationPassword = 0x10,
		TextFlagCapCharacters = 0x1000,
		TextFlagCapWords = 0x2000,
		TextFlagCapSentences = 0x4000,
		TextFlagMultiLine = 0x20000,
		NumberFlagSigned = 0x1000,
		NumberFlagDecimal = 0x2000,
	}

	public partial class TextUtils
	{
		public enum TruncateAt { Start, Middle, End, Marquee }
		public static bool IsEmpty(string s) { return string.IsNullOrEmpty(s); }
	}

	public partial interface ISpanned : ICharSequence { }
	public partial interface IEditable : ICharSequence { }

	/// <summary>Text with its markup dropped (no spans are kept here).</summary>
	public partial class SpannedString : Java.Lang.Object, ISpanned
	{
		private readonly string m_text;
		public SpannedString(ICharSequence source) { m_text = source == null ? "" : source.ToString(); }
		public SpannedString(string source) { m_text = source ?? ""; }
		public char CharAt(int index) { return m_text[index]; }
		public int Length() { return m_text.Length; }
		public override string ToString() { return m_text; }
		public IEnumerator<char> GetEnumerator() { return m_text.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_text.GetEnumerator(); }
	}

	/// <summary>The text of a TextView as the watchers and AfterTextChanged see it.</summary>
	public partial class Editable : SpannedString, IEditable
	{
		public Editable(string text) : base(text) { }
	}

	public partial class Html
	{
		/// <summary>Gives the text of the HTML: line breaks and paragraphs become new lines, other tags go, entities are read.</summary>
		public static ISpanned FromHtml(string source)
		{
			string s = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, "<[^>]*>", "");
			return new SpannedString(System.Net.WebUtility.HtmlDecode(s));
		}
	}

	public partial interface IInputFilter : IJavaObject
	{
		ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	/// <summary>Keeps at most Max characters in the field.</summary>
	public partial class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public int Max { get; private set; }
		public InputFilterLengthFilter(int max) { Max = max; }
		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			int keep = Max - (dest.Length() - (dend - dstart));
			if (keep <= 0) return new Java.Lang.String("");
			if (keep >= end - start) return null;
			return new Java.Lang.String(source.ToString().Substring(start, keep));
		}
	}

	/// <summary>Turns letters typed into capitals.</summary>
	public partial class InputFilterAllCaps : Java.Lang.Object, IInputFilter
	{
		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			string s = source.ToString().Substring(start, end - start);
			return s == s.ToUpperInvariant() ? null : new Java.Lang.String(s.ToUpperInvariant());
		}
	}

	public partial interface ITextWatcher : IJavaObject
	{
		void AfterTextChanged(IEditable s);
		void BeforeTextChanged(ICharSequence s, int start, int count, int after);
		void OnTextChanged(ICharSequence s, int start, int before, int count);
	}

	public partial class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
		public IEditable Editable { get; private set; }
	}
}

namespace Android.Text.Method
{
	using Android.Runtime;

	public partial interface ITransformationMethod : IJavaObject { }
	public partial interface IMovementMethod : IJavaObject { }
	public partial interface IKeyListener : IJavaObject { }

	/// <summary>Holds the characters a field accepts from the keyboard; nothing is typed on a key here.</summary>
	public partial class DigitsKeyListener : Java.Lang.Object, IKeyListener
	{
		public string Accepted { get; private set; }
		public static DigitsKeyListener GetInstance(string accepted) { return new DigitsKeyListener { Accepted = accepted }; }
	}

	public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
	}

	public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}
