// Stand-in for DevExpress layout control (DevExpress.XtraLayout); not the vendor's code: a Panel that keeps its children where the Designer put them and paints the layout items' captions.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
	public class LayoutControl : Panel, ISupportInitialize
	{
		public LayoutControlGroup Root { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (Root != null)
			{
				PaintCaptions(e.Graphics, Root.Items);
			}
		}

		void PaintCaptions(Graphics g, IEnumerable<BaseLayoutItem> items)
		{
			foreach (BaseLayoutItem item in items)
			{
				LayoutControlGroup group = item as LayoutControlGroup;
				LayoutControlItem controlItem = item as LayoutControlItem;
				if (group != null)
				{
					if (group.GroupBordersVisible)
					{
						using (Font bold = new Font(Font, FontStyle.Bold))
						{
							g.DrawString(group.Text, bold, SystemBrushes.ControlText, group.Location.X + 20, group.Location.Y + 18);
						}
					}
					PaintCaptions(g, group.Items);
				}
				else if (controlItem != null && controlItem.TextVisible && controlItem.Control != null)
				{
					Control c = controlItem.Control;
					// The caption goes to the left of its control, or above it when there is no
					// room. TextLocation is not used, unlike in the real control, which lays out
					// its items and their captions itself.
					int x = c.Left - controlItem.TextSize.Width - 6;
					PointF at = x >= 0 ? new PointF(x, c.Top + 3) : new PointF(c.Left, c.Top - 16);
					g.DrawString(controlItem.Text, Font, SystemBrushes.ControlText, at);
				}
			}
		}
	}

	public class BaseLayoutItem : ISupportInitialize
	{
		public string Name { get; set; }
		public string Text { get; set; } = "";
		public string CustomizationFormText { get; set; }
		public Point Location { get; set; }
		public Size Size { get; set; }
		public Size TextSize { get; set; }
		public bool TextVisible { get; set; } = true;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class LayoutGroupItemCollection : List<BaseLayoutItem>
	{
	}

	public class LayoutControlGroup : BaseLayoutItem
	{
		public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
		public bool GroupBordersVisible { get; set; } = true;
		public LayoutGroupItemCollection Items { get; } = new LayoutGroupItemCollection();
	}

	public class LayoutControlItem : BaseLayoutItem
	{
		public Control Control { get; set; }
		public Locations TextLocation { get; set; }
	}

	public class EmptySpaceItem : BaseLayoutItem
	{
		public bool AllowHotTrack { get; set; }
	}
}
