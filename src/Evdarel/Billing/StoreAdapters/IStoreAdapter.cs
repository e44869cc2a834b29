using System;

namespace Evdarel.Billing.StoreAdapters
{
	/// <summary>
	/// Billing for one store, driven by Unity lifecycle calls forwarded from its host. Results
	/// arrive through BillingSupportEvent.
	/// </summary>
	public interface IStoreAdapter
	{
		/// <summary> 
		/// Calls on OnEnable Unity3D event
		/// </summary>
		void OnEnable ();
		/// <summary>
		/// Calls on OnDisable Unity3D event
		/// </summary>
		void OnDisable ();
		/// <summary>
		/// Calls on Start Unity3D event
		/// </summary>
		void Start ();
		/// <summary>
		/// Triggers the in-app-purchase flow
		/// </summary>
		void TriggerIAP ();
		/// <summary>
		/// Restore of the in-app-purchase
		/// </summary>
		void TriggerRestore ();

		string GetFormattedPrice ();

		/// <summary>
		/// Occurs when one event related with the store occur.
		/// </summary>
		event System.EventHandler<BillingSupportEventArgs> BillingSupportEvent;
	}
}
