using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Com.HP.App.HPAppTools;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPTools.HPDebug;

namespace Com.HP.App.Alerts
{
	/// <summary>
	/// The popup of an alert: the printer, the alert's icon, picture and description, its links, a
	/// choice to be reminded later, and an OK button.
	/// </summary>
	public class NewPopupAlert : Form
	{
		/// <summary>The hours the user can choose to be reminded in.</summary>
		private static readonly int[] RemindHours = new int[] {1, 4, 8, 24};

		private Button _okButton = new Button();
		private ComboBox _remindBox = new ComboBox();
		private int _nextLinkTop = 165;

		/// <summary>
		/// Raised when the popup closes.
		/// </summary>
		public delegate void PopupCallBackHandler(NewPopupAlert popup);

		/// <summary>Raised when the popup closes.</summary>
		public event PopupCallBackHandler PopupCallBackEvent;

		/// <summary>
		/// Builds the popup of an alert.
		/// </summary>
		/// <param name="alertInfo">What the popup shows.</param>
		/// <param name="deviceImage">The printer's picture, or null.</param>
		/// <param name="useModelPicture">Whether the picture is the alert's own rather than the printer's.</param>
		/// <param name="warningImage">The severity icon, or null.</param>
		/// <param name="carePack">Whether the printer has a care pack.</param>
		/// <param name="device">The printer.</param>
		public NewPopupAlert(AlertInfo alertInfo, Image deviceImage, bool useModelPicture, Image warningImage, bool carePack, ClientDevice device)
		{
			StringFactory stringFactory = ((ViewProcessor)device["ViewProcessor"]).StringFactory;
			Text = alertInfo.FriendlyName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = false;
			MinimizeBox = false;

			// Panels hold the pictures: Mono's PictureBox draws none.
			AddControl(new Panel(), 10, 10, 32, 32, null).BackgroundImage = warningImage;
			AddControl(new Label(), 50, 10, 260, 32, alertInfo.FriendlyName + "\r\n" + alertInfo.DevModel);
			Control picture = AddControl(new Panel(), 320, 10, 100, 100, null);
			picture.BackgroundImageLayout = ImageLayout.Zoom;
			picture.BackgroundImage = deviceImage;
			AddControl(new Label(), 10, 50, 300, 50, alertInfo.ShortDescription).Font = new Font(Font, FontStyle.Bold);
			AddControl(new Label(), 10, 105, 300, 55, alertInfo.LongDescription);

			AddLink(alertInfo.AlertURLText, alertInfo.AlertURL);
			AddLink(alertInfo.HelpURLText, alertInfo.HelpURL);
			AddLink(alertInfo.FraudInfoURLText, alertInfo.FraudInfoURL);
			AddLink(alertInfo.OrderSuppliesURLText, alertInfo.OrderSuppliesURL);
			AddLink(alertInfo.SuppliesStatusURLText, alertInfo.SuppliesStatusURL);
			AddLink(alertInfo.ReturnAndRecyclingURLText, alertInfo.ReturnAndRecyclingURL);
			if (alertInfo.ShowSuppliesOffersLink)
			{
				AddLink(stringFactory.GetString("res_Supplies_Offers"), (string)device["suppliesOffersURL"]);
			}

			// Only warnings can be snoozed, so only they offer the reminder.
			int top = _nextLinkTop + 10;
			if (alertInfo.Severity.EndsWith("Warning"))
			{
				AddControl(new Label(), 10, top + 3, 120, 20, stringFactory.GetString("res_Remind_Me"));
				AddControl(_remindBox, 130, top, 180, 20, null);
				_remindBox.DropDownStyle = ComboBoxStyle.DropDownList;
				_remindBox.Items.Add(stringFactory.GetString("res_Remind_Never"));
				foreach (int hours in RemindHours)
				{
					_remindBox.Items.Add(string.Format(stringFactory.GetString("res_Hours"), hours));
				}
				_remindBox.SelectedIndex = 0;
				top += 30;
			}
			AddControl(_okButton, 345, top, 75, 25, stringFactory.GetString("res_OK"));
			_okButton.Click += new EventHandler(OnOkClick);
			AcceptButton = _okButton;
			ClientSize = new Size(430, top + 35);
		}

		/// <summary>
		/// Returns the hours the user chose to be reminded in, or -1 when none was chosen.
		/// </summary>
		public int SnoozeDelayTime()
		{
			return _remindBox.SelectedIndex <= 0 ? -1 : RemindHours[_remindBox.SelectedIndex - 1];
		}

		/// <summary>
		/// Lays the button out for every severity but SupplyWarning: centred rather than at the right.
		/// </summary>
		public void ChangeButtonPosition()
		{
			_okButton.Left = (ClientSize.Width - _okButton.Width) / 2;
		}

		/// <summary>
		/// Raises PopupCallBackEvent.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (PopupCallBackEvent != null)
			{
				PopupCallBackEvent(this);
			}
		}

		private Control AddControl(Control control, int left, int top, int width, int height, string text)
		{
			control.SetBounds(left, top, width, height);
			if (text != null)
			{
				control.Text = text;
			}
			Controls.Add(control);
			return control;
		}

		private void AddLink(string text, string target)
		{
			if (text != null)
			{
				LinkLabel link = (LinkLabel)AddControl(new LinkLabel(), 10, _nextLinkTop, 410, 18, text);
				link.Links[0].LinkData = target;
				link.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkClicked);
				_nextLinkTop += 20;
			}
		}

		private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start((string)e.Link.LinkData);
			}
			catch (Exception ex)
			{
				DebugOutput.WriteLine("NewPopupAlert link {0} exception: {1}", DebugLevel.Alerts, e.Link.LinkData, ex.Message);
			}
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			Close();
		}
	}
}
