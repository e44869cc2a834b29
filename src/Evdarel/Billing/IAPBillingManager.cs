/*
 * IAPBillingManager exposes itself through a static Instance set in Awake. When IAPEnabled is on,
 * it creates a GenericAdapter and forwards lifecycle calls, purchase, restore and price requests
 * to it. The adapter reports billing support through an event and unlock states through a
 * delegate, and the manager stores both and rebroadcasts unlock states to
 * IAPUnlockStateUpdateEvent subscribers. GenericAdapter's own members do nothing and return an
 * empty price.
 */
using System;
using UnityEngine;
using Evdarel.Billing.StoreAdapters;
using Evdarel.Billing;

namespace Evdarel.Billing {
	public class IAPBillingManager : MonoBehaviour {
		public bool IAPEnabled;

		private bool _billingSupported = false;
		private StoreAdapters.IStoreAdapter adapter;

		//Singleton implementation
		private static IAPBillingManager _instance;
		private bool _isAppUnlocked;

		public event EventHandler<IAPUnlockStateUpdateEventArgs> IAPUnlockStateUpdateEvent;

		private void Awake() {
			// The most recently awakened manager becomes Instance.
			_instance = this;

			BroadcastAppUnlockStateDelegate callback = new BroadcastAppUnlockStateDelegate (BroadcastAppUnlockState);

			// adapter stays null when IAPEnabled is off. TriggerIAP, TriggerRestore and
			// GetFormattedPrice do not check the flag, so they need it on.
			if (IAPEnabled) {
				adapter = new GenericAdapter(callback);

				adapter.BillingSupportEvent += OnBillingSupportEvent;
			}
		}

		void Start() {
			if (IAPEnabled) {
				adapter.Start ();
			}
		}

		void OnEnable() {
			if (IAPEnabled) {
				adapter.OnEnable ();
			}
		}

		void OnDisable() {
			if (IAPEnabled) {
				adapter.OnDisable ();
			}
		}

		public delegate void BroadcastAppUnlockStateDelegate(IAPUnlockStateUpdateEventArgs.AppUnlockState unlockState);

		public static IAPBillingManager Instance {
			get {
				return _instance;
			}
		}

		public bool HasBillingSupported { 
			get { return _billingSupported; } 
		}

		public void TriggerIAP() {
			adapter.TriggerIAP ();
		}

		public void TriggerRestore() {
			adapter.TriggerRestore ();
		}

		public bool IsAppUnlocked { 
			get { return _isAppUnlocked; }
		}

		public string GetFormattedPrice() {
			return adapter.GetFormattedPrice ();
		}

		private void OnBillingSupportEvent(object sender, BillingSupportEventArgs e) {
			_billingSupported = e.IsSupported;
		}

		void BroadcastAppUnlockState(IAPUnlockStateUpdateEventArgs.AppUnlockState state) {
			// _isAppUnlocked is only ever set to true here. A later LOCKED or other state leaves
			// it unlocked.
			if (state == IAPUnlockStateUpdateEventArgs.AppUnlockState.UNLOCKED) {
				_isAppUnlocked = true;
			}

			// No event arguments are built when nobody subscribes.
			if (IAPUnlockStateUpdateEvent != null) {
				IAPUnlockStateUpdateEventArgs e = new IAPUnlockStateUpdateEventArgs ();
				e.State = state;
				IAPUnlockStateUpdateEvent (this, e);
			}
		}
	}

	public class IAPUnlockStateUpdateEventArgs : EventArgs {
		public enum AppUnlockState {
			UNLOCKED,
			LOCKED,
			CHECKING,
			BILLING_UNSUPPORTED,
			UNKNOWN
		};

		public AppUnlockState State { get; set; }
	}

	public class IAPOverlay : MonoBehaviour {

	}

	public class IAPUser : MonoBehaviour {

	}
}

namespace Evdarel.Billing.StoreAdapters {
	/// <summary>
	/// Only this class can raise BillingSupportEvent, and it never does, so with this adapter
	/// HasBillingSupported stays false.
	/// </summary>
	public class GenericAdapter : IStoreAdapter {
		protected IAPBillingManager.BroadcastAppUnlockStateDelegate unlockDelegate;

		public GenericAdapter(IAPBillingManager.BroadcastAppUnlockStateDelegate unlockDelegate) {
			this.unlockDelegate = unlockDelegate;
		}

		public event System.EventHandler<BillingSupportEventArgs> BillingSupportEvent;

		public virtual void OnEnable() {}
		public virtual void OnDisable() {}
		public virtual void Start() {}
		public virtual void TriggerIAP() {}
		public virtual void TriggerRestore() {}
		public virtual string GetFormattedPrice() { return string.Empty; }
	}

	public class BillingSupportEventArgs : System.EventArgs {
		public bool IsSupported { get; set; }
	}
}
