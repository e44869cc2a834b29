/*
 * Subscribes an email address to a MailChimp list and reports the outcome through a callback.
 * Subscribe clears earlier state, sends a JSON POST to the v2 lists/subscribe endpoint and waits
 * for it in a coroutine. On success the response is marked OK and UnlockManager grants access. On
 * error the MailChimp error-code response header decides between AlreadySubscribed, which also
 * grants access, and ServerError with a localized message. The callback runs in both cases and can
 * read the result from MCResponse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using CydaNix;
using System.Text;

namespace Evdarel.Integrations {
	public class MailChimp : MonoBehaviour {
		private enum Mode{
			Idle,
			RetrievingListId,
			Subscribing
		}

		private Mode currentMode = Mode.Idle;
		private const string MCDataCenter = "us8";
		private const string MCEnpoint = "https://{0}.api.mailchimp.com/2.0/";
		private const string MCSubscibePath = "lists/subscribe.json";

		private System.Action callback;
		private MailChimpResponse _mcResponse;

		public void Subscribe(string firstName, string lastName, string email, System.Action callback) {
			// Clearing first means the new callback never sees the previous request's response.
			Reset ();
			this.callback = callback;

			Subscribe (firstName, lastName, email);
		}

		private void Reset() {
			callback = null;
			_mcResponse = null;
			currentMode = Mode.Idle;
		}

		private void Subscribe(string firstName, string lastName, string email) {
			currentMode = Mode.Subscribing;

			WWW www = GetWWWRequest(firstName, lastName, email);

			StartCoroutine (WaitForRequest (www));
		}

		private IEnumerator WaitForRequest(WWW www) {
			// Yielding the WWW suspends the coroutine until the request completes.
			yield return www;
			if( www.error == null ) {
				_mcResponse = new MailChimpResponse ();
				_mcResponse.Code = MailChimpResponse.ResponseCode.OK;
				_mcResponse.Message = www.text;

				OnSuccess ();
			} else {
				// int.MinValue stays in place when the header is missing, which leads to the
				// generic error branch.
				int mcErrorCode = int.MinValue;
				string mcErrorCodeKey = "X-MAILCHIMP-API-ERROR-CODE";
				if (www.responseHeaders.ContainsKey (mcErrorCodeKey) == true) {
					mcErrorCode = int.Parse (www.responseHeaders [mcErrorCodeKey]);
				}

				_mcResponse = new MailChimpResponse();

				// See https://mailchimp.com/developer/guides/mailchimp-api-error-codes/ for different Error codes
				if (mcErrorCode == 214) { // Email Already Subscribed
					_mcResponse.Code = MailChimpResponse.ResponseCode.AlreadySubscribed;
					// Messages use "---" when the localization key is absent and are lowercased.
					_mcResponse.Message = Localization.LocalizationManager.getLocalizedString ("MC_API_Error_Duplicate", "---").ToLower();
					UnlockManager.Instance.GrantAccessToKazahstan ();
				} else { // Any other error
					_mcResponse.Code = MailChimpResponse.ResponseCode.ServerError;
					_mcResponse.Message = Localization.LocalizationManager.getLocalizedString ("MC_API_Error_Generic", "---").ToLower();
				}

				OnFailed ();
			}
		}

		private WWW GetWWWRequest(string firstName, string lastName, string email) {
			WWWForm form = new WWWForm();
			// The form carries no fields and is used only for its header collection, with
			// Content-Type switched to JSON.
			var headers = form.headers;
			headers["Content-Type"] = "application/json";

			Hashtable request = new Hashtable();

			request.Add ("apikey", "YOUR_MAILCHIMP_API_KEY");
			request.Add ("id", "YOUR_MAILCHIMP_LIST_ID");

			Hashtable emailTable = new Hashtable();
			emailTable.Add ("email", email);
			request.Add ("email", emailTable);

			Hashtable mergeTables = new Hashtable ();
			mergeTables.Add ("FNAME", firstName);
			mergeTables.Add ("LNAME", lastName);

			Hashtable groupingsTable = new Hashtable ();
			groupingsTable.Add ("name", "FinalHour");
			groupingsTable.Add ("groups", new string[]{"Steam"});
			mergeTables.Add ("groupings", new Hashtable[]{ groupingsTable });
			request.Add ("merge_vars", mergeTables);

			// The serialized body nests like this:
			// {"apikey","id","email":{"email"},"merge_vars":{"FNAME","LNAME","groupings":[{"name":"FinalHour","groups":["Steam"]}]}}.
			byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(request));

			return new WWW(ParseAPIPath() + MCSubscibePath, bodyRaw, headers);
		}



		private void OnFailed() {
			switch (currentMode) {
			case Mode.RetrievingListId:
				break;
			case Mode.Subscribing:
				break;
			default:
				break;
			}

			if( callback != null ) {
				callback ();
			}
		}

		private void OnSuccess() {
			switch (currentMode) {
			case Mode.RetrievingListId:
				break;
			case Mode.Subscribing:
				UnlockManager.Instance.GrantAccessToKazahstan ();
				break;
			default:
				break;
			}

			if( callback != null ) {
				callback ();
			}
		}

		private byte[] GetBytes(string str)
		{
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		private string ParseAPIPath() {
			// MAILCHIMP_ENDPOINT, when given, points the requests at a service on this machine.
			string endpoint = System.Environment.GetEnvironmentVariable ("MAILCHIMP_ENDPOINT");
			// Either format string gets MCDataCenter in its {0} slot, so a custom endpoint can
			// include {0} as well. The subscribe path is appended by the caller.
			return string.Format (string.IsNullOrEmpty (endpoint) ? MCEnpoint : endpoint, MCDataCenter);
		}

		/// <summary>
		/// This is null until a request finishes, and after each Reset.
		/// </summary>
		public MailChimpResponse MCResponse {
			get { return _mcResponse; }
		}
	}

	public class MailChimpResponse {

		public enum ResponseCode {
			OK = 0,
			AlreadySubscribed = 100,
			ServerError = 101
		}

		public ResponseCode Code { get; set; }
		public string Message { get; set; }
	}
}
