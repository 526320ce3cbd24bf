/*
 * Drives a device registration page with three panels that are shown or hidden in turn: the
 * registration form (register), the OTP entry (otpChk) and a status message (message). Each action
 * sends a GET request keyed by App.pDeviceId to a server page and parses the JSON reply as a list
 * of dictionaries, reading the first row's "result" code. ChkStatus turns a registration code into
 * the next panel, OtpOption starts the resend countdown, and approval or success replaces
 * App.Current.MainPage with AppShell or a NetConnection page. The second constructor lets a caller
 * open the page directly on a state the server already returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Web;
using Plugin.DeviceInfo;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using GARSALIX.CustomControl;


namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        /// <summary>
        /// One client per page instance, shared by every request the page makes.
        /// </summary>
        private HttpClient _client = new HttpClient();
        public Register()
        {
            InitializeComponent();
            Title = "Register";
            username.Focus();
        }
		/// <summary>
		/// Renders the supplied server reply through ChkStatus instead of focusing the form;
		/// username is still empty here, so codes 1 and 3 store "Guest".
		/// </summary>
		public Register(byte result,List<Dictionary<string, object>> rDetails)
        {
			InitializeComponent();
			Title = "Register";
			ChkStatus(rDetails);
		}

		/// <summary>
		/// The button stays disabled from here until ChkStatus or the OnRegister error path
		/// re-enables it, so a second tap cannot start a second request.
		/// </summary>
		private void BtnRegister_Clicked(object sender, EventArgs e)
        {
			btnRegister.IsEnabled = false;
			bool blnError = false;
			// A mobile number that is not exactly ten digits, such as "98765" or "98765-43210",
			// sets the error flag without an alert and simply re-enables the button.
			if (string.IsNullOrWhiteSpace(username.Text)) { DisplayAlert(App.pTitle, "Please enter User Name.", "Ok"); blnError = true; }
			else if (string.IsNullOrWhiteSpace(mobno.Text)) { DisplayAlert(App.pTitle, "Please enter User Mobile No.", "Ok"); blnError = true; }
			else { blnError = !Regex.Match(mobno.Text, @"^([0-9]{10})$").Success; }
			if (!blnError) { if (dob.Date == DateTime.Today) { blnError = false; } }
			// OnRegister is async void and is not awaited, so this handler returns while the
			// request is still running.
			if (!blnError) { activityIndicator.IsEnabled = true; activityIndicator.IsRunning = true; OnRegister(); }
			else { btnRegister.IsEnabled = true; }
		}

		async void OnRegister()
        {
            try
            {
                // Only username and compname are URL-encoded; mobno has already been checked to be
                // ten digits.
                string strUrlParameters = "unid=" + App.pDeviceId;
				strUrlParameters += "&username=" + HttpUtility.UrlEncode(username.Text);
				strUrlParameters += "&mobno=" + mobno.Text;
				strUrlParameters += "&regid="+App.pRegid;
                strUrlParameters += "&apnsid="+ App.pApnsid;
                strUrlParameters += "&compname="+ HttpUtility.UrlEncode(compname.Text);
				// Invariant culture fixes the separators, so 5 March 2001 is always sent as
				// "05/03/2001".
				strUrlParameters += "&dob=" + dob.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
				strUrlParameters += "&skip=0";
				var response = await _client.GetStringAsync(App.pUrl + "Register.aspx?" + strUrlParameters);
				// The entered name is saved before the reply is parsed, so it is stored even if
				// the status is not a success code.
				App.Current.Properties[App.pAppName + "_username"] = username.Text;
				activityIndicator.IsRunning = false;
				List<Dictionary<string, object>> rDetails = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
				ChkStatus(rDetails);
            }
            catch (Exception ex)
            {
				// Shows the exception text, such as an HTTP or JSON error, and makes the form
				// usable again.
				await DisplayAlert(App.pAppName, ex.Message, "OK");
				activityIndicator.IsRunning = false;
                btnRegister.IsEnabled = true;
            }
        }

		/// <summary>
		/// Maps the first row's "result" code to a screen. A missing key, a non-numeric value or a
		/// value above 255 throws and is swallowed, leaving the panels as they were.
		/// </summary>
		private void ChkStatus(List<Dictionary<string, object>> result)
        {
            try{
				string apiStatus;
				apiStatus = result[0]["result"].ToString();
                byte bytResult=byte.Parse(apiStatus);
                string strUserName="Guest";
                // Falls back to "Guest" when no name was typed, for example when the page was
                // opened through the second constructor.
                if(!string.IsNullOrWhiteSpace(username.Text)){ strUserName= username.Text; }
                switch (bytResult)
                {
					// Codes 0 and 2 show the server's message together with the check-approval
					// button.
					case 0://join pending approval.
					case 2:
						Title = App.pTitle;
						register.IsVisible = false;
						otpChk.IsVisible = false;
						message.IsVisible = true;
						lblmsg.Text = result[0]["message"].ToString();
						chkappr.IsVisible = true;
						break;
					case 1:
						App.Current.Properties[App.pAppName + "_username"] = strUserName;
						App.Current.MainPage = new AppShell();
						break;
					// An unparsable "otpexpiry" leaves sec at 0, so the countdown ends on its
					// first tick and Resend becomes available at once.
					case 10:
						int sec = 0; int.TryParse(result[0]["otpexpiry"].ToString(), out sec);
                        OtpOption(result[0]["otptext"].ToString(),sec);
						break;
					case 3:
						App.Current.Properties[App.pAppName + "_username"] = strUserName;
						App.Current.MainPage = new AppShell();
						break;
					// 250 reopens the form and stops the date picker from going past today; 251
					// reopens it without changing the limit.
					case 250:
						Title = App.pTitle;
                        register.IsVisible = true;
                        dob.MaximumDate = DateTime.Today;
						otpChk.IsVisible = false;
						message.IsVisible = false;
						break;
					case 251:
						Title = App.pTitle;
						register.IsVisible = true;
						otpChk.IsVisible = false;
						message.IsVisible = false;
						break;
					default://error
						Title = App.pTitle;
						register.IsVisible = false;
						otpChk.IsVisible = false;
						message.IsVisible = true;
						lblmsg.Text = result[0]["message"].ToString();
                        break;

                }
            }
            catch (Exception){
            }
			btnRegister.IsEnabled = true;
        }

		/// <summary>
		/// Switches to the OTP panel and counts down before Resend can be used.
		/// </summary>
		private void OtpOption(string otptext,int otpSeconds)
        {

            Title = "OTP";
            register.IsVisible = false;
			otpChk.IsVisible = true;
			message.IsVisible = false;
			otp.Focus();
			// Turns the literal two characters backslash-n in the server text into real line
			// breaks.
			otptext = otptext.Replace("\\n", Environment.NewLine);
            otphead.Text = otptext;
            resend.Text = "Resend OTP";
            resend.IsEnabled = false;
            int TotalSec = otpSeconds;
			// Fires once per second. The count is decremented on the main thread, and the next
			// tick sees the new value. With otpSeconds = 90 the first tick shows "Resend
			// OTP(01:29)", and the tick after 00:00 restores the plain label and stops the timer
			// by returning false.
			Device.StartTimer(new TimeSpan(0, 0, 1), () =>
			{
				if (TotalSec == 0)
				{
					resend.Text = "Resend OTP";
					resend.IsEnabled = true;
					return false;
				}
				// return true to repeat counting, false to stop timer
				Device.BeginInvokeOnMainThread(() =>
                    {
						resend.IsEnabled = false;
						TotalSec--;
						TimeSpan t = TimeSpan.FromSeconds(TotalSec);
						resend.Text = string.Format("Resend OTP({0:00}:{1:00})", t.Minutes, t.Seconds);
					});
				return true;
			});
		}

		/// <summary>
		/// Sends the typed OTP. Code 1 means pending approval, 2 means expired, 0 means invalid,
		/// and any other code keeps the OTP panel.
		/// </summary>
		private async void ChkOTP_Clicked(object sender, EventArgs e)
		{
			try
			{
				    ((Button)sender).IsEnabled = false;
					var strUrlParameters = "unid=" + App.pDeviceId + "&otp=" +otp.Text;

					string strResult = await _client.GetStringAsync(App.pUrl + "chkOtp.aspx?" + strUrlParameters);
					List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(strResult);
					// The same byte parse as ChkStatus; a missing or out-of-range code ends up in
					// the catch below.
					byte bytResult = byte.Parse(result[0]["result"].ToString());
					if (bytResult == 1){//pending approval msg.
						register.IsVisible = false;
						otpChk.IsVisible = false;
						message.IsVisible = true;
						Title = App.pTitle;
						lblmsg.Text = result[0]["message"].ToString().Replace("\\n", Environment.NewLine);
						chkappr.IsVisible = true;
					}
					else if (bytResult == 2 || bytResult == 0){//otp expired ,invalid otp option
						if (bytResult == 2){ await DisplayAlert(App.pTitle, "OTP Expired.Please click on Resend for New OTP.", "Ok");}
						else{ await DisplayAlert(App.pTitle, "Invalid OTP.", "Ok");}
						//error
						register.IsVisible = false;
						otpChk.IsVisible = true;
						message.IsVisible = false;
						otp.Focus();
					}else//error
					{
						register.IsVisible = false;
						otpChk.IsVisible = true;
						message.IsVisible = false;
					}
				((Button)sender).IsEnabled = true;
			}
			catch (Exception)
			{
				await DisplayAlert(App.pTitle, "Please try again later", "Ok");
				((Button)sender).IsEnabled = true;
			}
		}
		/// <summary>
		/// On code 1 the OTP screen and a fresh countdown restart from the new expiry; code 2 keeps
		/// the existing OTP panel, and other codes show the message panel.
		/// </summary>
		private async void Resend_Clicked(object sender, EventArgs e) 
        {
			((Button)sender).IsEnabled = false;
			try
			{
				var strUrlParameters = "unid=" + App.pDeviceId;
				string strResult = await _client.GetStringAsync(App.pUrl + "//ResendOtp.aspx?" + strUrlParameters);
				List<Dictionary<string, object>> response = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(strResult);
                byte bytResult= byte.Parse(response[0]["result"].ToString());
                if(bytResult==1)
                {//OTP SENT
                    await DisplayAlert(App.pTitle, "OTP Sent.", "Ok");
                    // Calling OtpOption again starts a separate one-second timer alongside any
                    // earlier one.
                    OtpOption(response[0]["otptext"].ToString(), short.Parse(response[0]["otpexpiry"].ToString()));
                }else if (bytResult == 2)
                {//OTP ALREADY SENT
                    register.IsVisible = false;
                    otpChk.IsVisible = true;
                    otp.Focus();
                    message.IsVisible = false;
                }else
                {
                    register.IsVisible = false;
                    otpChk.IsVisible = false;
                    message.IsVisible = true;
                }
			}
			catch (Exception)
			{
				await DisplayAlert(App.pTitle, "Please try again later", "Ok");
			}
            ((Button)sender).IsEnabled = true;
        }

		/// <summary>
		/// Polls the server after a pending-approval message and enters the app once code 1 comes
		/// back.
		/// </summary>
		private async void Chkappr_Clicked(object sender, EventArgs e)
		{
            if (App.ChkConnection())
            {
                try
                {
                    var strUrlParameters = "unid=" + App.pDeviceId;
                    string strResult = await _client.GetStringAsync(App.pUrl + "ChkUid.aspx?" + strUrlParameters);
                    List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(strResult);
                    byte bytResult = byte.Parse(result[0]["result"].ToString());
                    if (bytResult == 1)
                    {//registered
                        // Stores the "name" value as the raw deserialized object rather than a
                        // string.
                        App.Current.Properties[App.pAppName + "_username"] = result[0]["name"];
                        App.Current.MainPage = new AppShell();
                    }
                    else
                    {//not registered
                        lblmsg.Text = result[0]["message"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    lblmsg.Text = ex.Message;
                    // A failed request sends the user to the connection page, passing this page
                    // in.
                    App.Current.MainPage = new NavigationPage(new NetConnection(this));
                }
            }
            else
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    App.Current.MainPage = new NavigationPage(new NetConnection());
                });
            }
		}
		/// <summary>
		/// Code 1 removes the server-side registration and shows the empty form again; other codes
		/// show the server message.
		/// </summary>
		private async void OnDeleteRegister(object sender, EventArgs e)
		{
            if (App.ChkConnection())
            {
                try
                {
                    var strUrlParameters = "unid=" + App.pDeviceId;
                    string strResult = await _client.GetStringAsync(App.pUrl + "DeleteRegister.aspx?" + strUrlParameters);
                    List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(strResult);
                    byte bytResult = byte.Parse(result[0]["result"].ToString());
                    if (bytResult == 1)
                    {
                        // Title ends as "Register" because of the later assignment.
                        Title = App.pTitle;
                        register.IsVisible = true;
                        Title = "Register";
                        otpChk.IsVisible = false;
                        message.IsVisible = false;
                    }
                    else
                    {
                        lblmsg.Text = result[0]["message"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    lblmsg.Text = ex.Message;
                    App.Current.MainPage = new NavigationPage(new NetConnection(this));
                }
            }
            else
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    App.Current.MainPage = new NavigationPage(new NetConnection());
                });
            }
		}

		/// <summary>
		/// Registers as a guest with skip=1 and fixed placeholder values, with no form validation,
		/// and then hands the reply to ChkStatus like a normal registration.
		/// </summary>
		private async void OnSkip(object sender, EventArgs e)
		{
            string strUrlParameters = "unid=" + App.pDeviceId;
			strUrlParameters += "&username=Guest";
			strUrlParameters += "&mobno=";
			strUrlParameters += "&regid=";
			strUrlParameters += "&apnsid=";
			strUrlParameters += "&compname="+"Guest User";
			// The placeholder date uses the same dd/MM/yyyy layout that OnRegister sends.
			strUrlParameters += "&dob=" + "01/01/1900";
			strUrlParameters += "&skip=1";
			try
			{
                var response = await _client.GetStringAsync(App.pUrl + "Register.aspx?" + strUrlParameters);
				activityIndicator.IsRunning = false;
                List<Dictionary<string, object>> rDetails = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>(response);
				ChkStatus(rDetails);
			}
			catch
			{
				await DisplayAlert(App.pTitle, "Please try again later", "Ok");
			}
		}
	}
}
