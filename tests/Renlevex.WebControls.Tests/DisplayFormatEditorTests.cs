/*
 * Checks the design-time editor attached to DisplayFormat, fetched through TypeDescriptor: it must
 * report a drop-down edit style and return the format of the entry chosen. PropertyGrid serves as
 * both the type-descriptor context and the editor service. When the editor asks for
 * IWindowsFormsEditorService it gets this object, whose DropDownControl shows the list in a form
 * and selects the entry that exactly matches Choice.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace Renlevex.WebControls.Tests
{
	public class DisplayFormatEditorTests
	{
		// Stands in for a designer's property grid: it shows the editor's drop-down in a form and chooses one entry.
		private class PropertyGrid : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			public object Instance { get; set; }
			public string Choice { get; set; }
			public IContainer Container { get { return null; } }
			public PropertyDescriptor PropertyDescriptor { get { return null; } }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
			/// <summary>
			/// Only IWindowsFormsEditorService is offered; any other service request gets null.
			/// </summary>
			public object GetService(Type aType) { return aType == typeof(IWindowsFormsEditorService) ? this : null; }
			public void CloseDropDown() { }
			public DialogResult ShowDialog(Form aDialog) { return DialogResult.None; }

			public void DropDownControl(Control aControl)
			{
				using (Form dropDown = new Form())
				{
					dropDown.Controls.Add(aControl);
					dropDown.Show();
					ListBox list = (ListBox)aControl;
					// The selection is made while the form is still open, before the using block
					// disposes it.
					list.SelectedIndex = list.FindStringExact(Choice);
				}
			}
		}

		[Fact]
		public void DisplayFormatEditorReturnsTheChosenEntrysFormat()
		{
			DateTimePicker picker = new DateTimePicker();
			UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetProperties(picker)["DisplayFormat"].GetEditor(typeof(UITypeEditor));
			PropertyGrid grid = new PropertyGrid { Instance = picker, Choice = "dd/MMMM/yyyy - Custom Example 1" };

			Assert.Equal(UITypeEditorEditStyle.DropDown, editor.GetEditStyle(grid));
			// The starting value D is replaced by the format part of the chosen entry, without its
			// description text.
			Assert.Equal("dd/MMMM/yyyy", editor.EditValue(grid, grid, "D"));
		}
	}
}
