/*
 * Holds the process-wide Android application object that the voice code uses as shared storage for
 * the SIP SDK and the current call state. It also keeps CrossCurrentActivity pointed at the
 * foreground activity by way of the activity lifecycle callbacks.
 */
using Android.App;
using Android.Runtime;
using Android.OS;
using PortSip.Android;
using Plugin.CurrentActivity;

namespace WelvaDex.Droid
{
	[Application(Debuggable = false)]
	public class MainApplication : Application, Application.IActivityLifecycleCallbacks
	{
	    /// <summary>
	    /// Assigned in OnCreate, so it is null until Android has created the application.
	    /// </summary>
	    public static MainApplication Current { get; private set; }

        /// <summary>
        /// These lifecycle callbacks set the current activity and clear it when that activity
        /// is stopped or destroyed. Paused leaves it in place.
        /// </summary>
        public bool IsAppVisible => CrossCurrentActivity.Current.Activity != null;

        /// <summary>
        /// Set and cleared by GroupVoiceInteraction and read by PortSIPEventsImplementation; the
        /// session id is 0 whenever no room is joined.
        /// </summary>
        internal PortSipLib portSIPSDK;
        internal bool isSIPInitialized = false;  
        internal long currentCallSession = 0;
        internal string currentRoom;

        /// <summary>
        /// Xamarin.Android needs this constructor to wrap the Java-side application object.
        /// </summary>
        public MainApplication(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer){ }

        public override void OnCreate()
		{
			base.OnCreate();

		    // Current is set before the plugin and the callbacks are wired, so they can already
		    // use it.
		    Current = this;

		    CrossCurrentActivity.Current.Init(this);

            RegisterActivityLifecycleCallbacks(this);
		}

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;            
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            // The reference is cleared only when it is still this activity, so an older activity
            // stopping after a newer one has started does not wipe out the newer one.
            if (CrossCurrentActivity.Current.Activity == activity)
                CrossCurrentActivity.Current.Activity = null;
        }

        public void OnActivityPaused(Activity activity) {}

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) {}

        public void OnActivityStopped(Activity activity)
        {
            if (CrossCurrentActivity.Current.Activity == activity)
                CrossCurrentActivity.Current.Activity = null;
        }
    }
}
