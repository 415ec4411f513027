// Stand-in for DevExpress WinForms editors (DevExpress.XtraEditors); not the vendor's code: only the members this program calls, as thin subclasses of Windows Forms controls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}

	public class SimpleButton : Button
	{
		/// <summary>
		/// Only held in this stub; the real control takes its appearance from the style controller.
		/// </summary>
		public object StyleController { get; set; }
		public SuperToolTip SuperTip { get; set; }
	}

	public class ComboBoxEdit : ComboBox
	{
		public ComboBoxEdit()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Properties = new RepositoryItemComboBox(this);
		}

		public RepositoryItemComboBox Properties { get; private set; }
		public object StyleController { get; set; }
		public SuperToolTip SuperTip { get; set; }
	}

	public class LabelControl : Label
	{
		public object StyleController { get; set; }
		public SuperToolTip SuperTip { get; set; }
		public bool AllowHtmlString { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();

		// With AllowHtmlString, <br> / </br> become line breaks and all other tags are dropped.
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!AllowHtmlString)
			{
				base.OnPaint(e);
				return;
			}
			// Only line breaks are honoured here; tags such as bold or color, which the real
			// LabelControl renders, are dropped.
			string text = Regex.Replace(Text ?? "", @"</?br\s*/?>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", "");
			TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
		}
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public enum ButtonPredefines { Combo }

	public class EditorButton
	{
		public EditorButton(ButtonPredefines kind)
		{
			Kind = kind;
		}

		public ButtonPredefines Kind { get; set; }
	}

	public class EditorButtonCollection : List<EditorButton>
	{
	}
}

namespace DevExpress.XtraEditors.Repository
{
	public class RepositoryItemComboBox : ISupportInitialize
	{
		readonly ComboBox owner;

		public RepositoryItemComboBox(ComboBox owner)
		{
			this.owner = owner;
		}

		public ComboBox.ObjectCollection Items
		{
			get { return owner.Items; }
		}

		public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
		public int DropDownItemHeight { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
