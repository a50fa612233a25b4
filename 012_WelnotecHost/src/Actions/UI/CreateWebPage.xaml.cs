/*
 * A small editor for a web page's name and URL, bound to two text boxes, that focuses the name box
 * once it loads and checks both fields when its dialog is accepted.
 */
namespace Welnotec.Host.Actions.UI
{
    using NorbeTix.UI.Dialogs;
    using System.Windows.Controls;
    using System.Windows;


	public partial class CreateWebPage : UserControl, IValidableEditor
	{
        public CreateWebPage()
        {
            InitializeComponent();
            this.tbName.Loaded += tbName_Loaded;
        }
		void tbName_Loaded(object sender, RoutedEventArgs e)
		{
            (sender as TextBox).Focus();
		}
		public string PageName
		{
			get
			{
				return this.tbName.Text;
			}
			set
			{
				this.tbName.Text = value;
			}
		}
		public string Url
		{
			get
			{
				return this.tbUrl.Text;
			}
			set
			{
				this.tbUrl.Text = value;
			}
		}
		/// <summary>
		/// Checks only when the dialog result is true; the first empty field, name before URL, gets
		/// focus and its single message is returned, otherwise null.
		/// </summary>
		public string[] Validate(bool? dialogResult)
		{
			if (dialogResult == true)
            {

				if (string.IsNullOrEmpty(this.PageName))
				{
					this.tbName.Focus();
					return new string[] { "Page Name is empty." };
				}
                if (string.IsNullOrEmpty(this.Url))
				{
					this.tbUrl.Focus();
					return new string[] { "Page Url is empty." };
				}
            }
            return null;


		}

    }
}
