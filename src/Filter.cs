/*
 * Filters decide whether an Item is visible. The base Filter returns the item's current visible
 * flag unchanged. CustomFilter recomputes that flag from the item's text for its FilterProperties,
 * using a regex or a case-insensitive substring search, and stores the result on the item.
 */
using System;
using System.Text.RegularExpressions;

namespace MedianRSU
{
	internal class Filter {
		public FilterProperties properties;
		public Filter() {
			properties = FilterProperties.None;
		}
		public virtual bool GetSetVisible(Item item) {
			return item.visible;
		}
		public override string ToString() {
			return base.ToString();
		}
	}
	internal class CustomFilter : Filter {
		public string search;
		private Regex regex;
		public CustomFilter(string s, FilterProperties f) {
			search = s;
			properties = f;
			// The regex is built only when the Regex flag is set, so an invalid pattern throws
			// here, in the constructor. A null regex later selects the substring path.
			if ((f & FilterProperties.Regex) == FilterProperties.Regex) {
				regex = new Regex(s, (RegexOptions.Multiline | RegexOptions.IgnoreCase));
			}
		}
		public override bool GetSetVisible(Item item) {
			// The item supplies the text to test, chosen by these properties. The match result
			// overwrites item.visible, so the filter changes the item's state.
			string s = item.GetText(properties);
			if (regex != null) {
				item.visible = regex.IsMatch(s);
			} else {
				item.visible = s.IndexOf(search, StringComparison.InvariantCultureIgnoreCase) >= 0;
			}
			return item.visible;
		}
		public override string ToString() {
			return search + " [" + properties + "]";
		}
	}
}
