/*
 * A ComboBox that recomputes its drop-down width to fit the widest item text whenever DataSource,
 * DisplayMember or ValueMember is assigned through it.
 */
using System;
using System.Windows.Forms;

namespace Lorletor.Utils.Dialogs
{
	public class ImprovedComboBox : ComboBox
	{
		public ImprovedComboBox()
		{}

		/// <summary>
		/// These properties hide the base ones with new, so the resize runs only when they are set
		/// through an ImprovedComboBox reference, not through a plain ComboBox reference.
		/// </summary>
		public new object DataSource
		{
			get
			{
				return base.DataSource;
			}
			set
			{
				base.DataSource = value;
				DetermineDropDownWidth();
			}
		}
		public new string DisplayMember
		{
			get
			{
				return base.DisplayMember;
			}
			set
			{
				base.DisplayMember = value;
				DetermineDropDownWidth();
			}
		}
		public new string ValueMember
		{
			get
			{
				return base.ValueMember;
			}
			set
			{
				base.ValueMember = value;
				DetermineDropDownWidth();
			}
		}

		/// <summary>
		/// Measures each item in the control's font and sets DropDownWidth to the widest plus 15
		/// pixels. With no DisplayMember the item's ToString is measured; otherwise it measures the
		/// named property's value, or GetItemText when the item type has no such property.
		/// </summary>
		private void DetermineDropDownWidth()
		{
			int maxLen = 0;
			foreach(object item in this.Items)
			{
				Type itemType = item.GetType();
				string toMeasure;
				if(this.DisplayMember.CompareTo(string.Empty) == 0)
					toMeasure = item.ToString();
				else
				{
					System.Reflection.PropertyInfo itemProperty = itemType.GetProperty(this.DisplayMember);
					toMeasure = itemProperty != null ? Convert.ToString(itemProperty.GetValue(item, null)) : this.GetItemText(item);
				}

				System.Drawing.Size size = TextRenderer.MeasureText(toMeasure, this.Font);
				if(size.Width > maxLen)
					maxLen = TextRenderer.MeasureText(toMeasure, this.Font).Width;
			}
			this.DropDownWidth = maxLen + 15;
		}
	}
}
