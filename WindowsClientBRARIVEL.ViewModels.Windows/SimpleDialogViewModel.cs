/*
 * Holds a dialog's title and body text as bindable properties. Each setter stores the value and
 * then raises a change notification by property name, so a bound view refreshes.
 */
using GalaSoft.MvvmLight;

namespace WindowsClientBRARIVEL.ViewModels.Windows
{
	public class SimpleDialogViewModel : ViewModelBase
	{
		#region Constructors
		public SimpleDialogViewModel()
		{
		}
		#endregion

		#region Properties
		private string _title;
		public string Title
		{
			get { return this._title; }
			set
			{
				this._title = value;
				RaisePropertyChanged("Title");
			}
		}

		private string _body;
		public string Body
		{
			get { return this._body; }
			set
			{
				this._body = value;
				RaisePropertyChanged("Body");
			}
		}
		#endregion
	}
}
