/*
 * Keeps a group of WPF combo boxes from holding the same choice at once. Add registers boxes and
 * hooks each one's SelectionChanged to a handler. The handler compares a new pick with every other
 * registered box, by item and by index, and on a match shows a message and puts the picking box
 * back to index 0. A second handler instead moves items between the boxes' lists, using a per-box
 * record of the last item selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelneNix
{
	public class ComboBoxBinder
	{
		private List<ComboBox> _comboBoxList = new List<ComboBox>();

		List<object> _radioButtons;
		Dictionary<ComboBox, object> _oldItems = new Dictionary<ComboBox, object>();

		object oldRadioFunction;
		public ComboBoxBinder()
		{
			_radioButtons = new List<object>();
			oldRadioFunction = new object();
		}
		~ComboBoxBinder()
		{
			_radioButtons = null;
			oldRadioFunction = null;
		}
		/// <summary>
		/// Adds a combobox to the list of stuff to control.
		/// </summary>
		/// <param name = "comboBoxes">comboboxes.</param>
		public void Add(params ComboBox[] comboBoxes)
		{
			_comboBoxList.AddRange(comboBoxes);

			comboBoxes.ToList().ForEach(box => box.SelectionChanged += box_SelectionChanged_1);
		}
		public void RemoveEvents(params ComboBox[] comboBoxes)
		{
		}

		protected void box_DropDownOpened(object sender, System.EventArgs e)
		{
			ComboBox box = (ComboBox)sender;
			
			if (box.SelectedItem != null)
			{
				oldRadioFunction = box.SelectedItem;
			}
		}
		protected void box_SelectionChanged_1(object sender, System.EventArgs e)
		{
			ComboBox trigger = (ComboBox)sender;
			object item = trigger.SelectedItem;
			int index = trigger.SelectedIndex;

			// Index 0 is the entry a rejected pick is reset to, so returning here also ends the
			// SelectionChanged that the reset below raises again.
			if (trigger.SelectedIndex == 0 | trigger.SelectedIndex == -1) { return; }

			_comboBoxList.ForEach(
				
				box => {
 if (box != trigger)
 {
	if (item == box.SelectedItem || index == box.SelectedIndex)
	{
	 MessageBox.Show("The radio function has already been selected.");
	 trigger.SelectedIndex = 0;
	}

				}
			});
		}
		protected void ComboBox_SelectionChanged(object sender, System.EventArgs e)
		{
			ComboBox trigger = (ComboBox)sender;
			object item = trigger.SelectedItem;
			object olditem = null;
			if (_oldItems.ContainsKey(trigger)) olditem = _oldItems[trigger];



			_comboBoxList.ForEach(box =>
			{
				if (box != trigger)
				{
					if (olditem != null)
					{
						box.Items.Add(olditem);
					}
					box.Items.Remove(item);
				}
			});

			_oldItems[trigger] = item;

		}
	}
}
