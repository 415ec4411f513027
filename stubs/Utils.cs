// Stand-in for DevExpress utility types (DevExpress.Utils); not the vendor's code: only the tool-tip, appearance and enum members this program sets, all just held.
using System.Collections.Generic;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }

	public enum VertAlignment { Default, Top, Center, Bottom }

	public enum WordWrap { Default, Wrap, NoWrap }

	public enum Locations { Default, Left, Top, Right, Bottom }

	public class BaseToolTipItem
	{
		public string Text { get; set; }
	}

	public class ToolTipTitleItem : BaseToolTipItem
	{
	}

	public class ToolTipItem : BaseToolTipItem
	{
		public int LeftIndent { get; set; }
	}

	public class SuperToolTip
	{
		public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();
	}

	public class AppearanceOptions
	{
		public bool UseFont { get; set; }
		public bool UseTextOptions { get; set; }
	}

	public class TextOptions
	{
		public VertAlignment VAlignment { get; set; }
		public WordWrap WordWrap { get; set; }
	}

	public class AppearanceObject
	{
		public AppearanceOptions Options { get; } = new AppearanceOptions();
		public TextOptions TextOptions { get; } = new TextOptions();
	}
}
