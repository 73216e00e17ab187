/*
 * Connects an Android screen to an RFID reader, keeps the tags it reports in a dictionary keyed by
 * tag ID, and redraws them as a table. The reader, the tag dictionary, the status text and the
 * reader address live in one GlobalVariables object, which OnRetainNonConfigurationInstance hands
 * to the next ActivityMain so the connection and tags survive a configuration change. Reader
 * events arrive through handlers attached in OnCreate and detached before the activity is retained
 * or finished. Handlers that touch views first move themselves onto the UI thread, and every tag
 * change ends in a full rebuild of the table. A second activity edits the stored address, and the
 * main activity reloads it whenever a preference changes.
 */
using Report = com.milavo.lib.rfid.RF670R.Report;
using TagEvents = com.milavo.lib.rfid.RF670R.TagObject.EventTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Command;

using com.milavo.lib.rfid.RF670R.Utility;


namespace com.milavo.android.app.RF670R_Demo
{
	
	/// <summary>
	/// Derives from Java.Lang.Object because OnRetainNonConfigurationInstance must return one; the
	/// same instance is then read back through LastNonConfigurationInstance.
	/// </summary>
	public class GlobalVariables : Java.Lang.Object
	{
		string m_ConnectionStatusText = "Disconnected";
		string m_ipaddress = "192.168.1.254";
		
		RFID_Reader m_reader;
		Dictionary<string, TagObject> m_tags;
		
		public RFID_Reader reader 
		{
			get{ return m_reader; }
			set{ m_reader = value; }
		}
		
		public Dictionary<string,TagObject> tags 
		{
			get{ return m_tags; }
			set{ m_tags = value; }
		}	
		
		public string ConnectionStatusText
		{
			get{ return m_ConnectionStatusText; }
			set{ m_ConnectionStatusText = value; }
		}
		
		public string ipAddress 
		{
			get{ return m_ipaddress; }
			set{ m_ipaddress = value; }
		}	
	}
	
	/// <summary>
	/// Implements the preference listener so an address edited in ActivityPreference reaches
	/// gv.ipAddress without a restart.
	/// </summary>
	[Activity (Label = "@string/app_name", MainLauncher = true, Icon = "@drawable/Icon")]
	public class ActivityMain : Activity,ISharedPreferencesOnSharedPreferenceChangeListener
	{
		GlobalVariables gv;	
		
		TextView tvConnectionStatus;
		TableLayout tagView;
		
		private ISharedPreferences m_preferences;	
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			
			// remove the title bar to maximize space available
			this.RequestWindowFeature (WindowFeatures.NoTitle);	
			
			// hide keyboard until user taps on text field
			Window.SetSoftInputMode (SoftInput.StateHidden);			
			
			// grab the most recent global vars if they are available
			GlobalVariables gv_to_find = (GlobalVariables) this.LastNonConfigurationInstance;
			if (gv_to_find != null)
				this.gv = gv_to_find;
			
			// load the preferences
			this.m_preferences = PreferenceManager.GetDefaultSharedPreferences (this.ApplicationContext);
			// Registered before the gv block below because LoadPreferences reads m_preferences.
			this.m_preferences.RegisterOnSharedPreferenceChangeListener(this);		
			
			// A retained gv keeps its reader, tags and address, so preferences are only loaded
			// here for a fresh start.
			if (this.gv == null) // if no global vars exist, create new ones
			{				
				this.gv = new GlobalVariables();				
				
				this.gv.reader = new RFID_Reader ();
				this.gv.reader.HostGreetingsOnConnect = true; // required for multi-communication
				this.gv.reader.HostGoodbyeBeforeDisconnect = true; // required for multi-communication
				this.gv.reader.GetReaderStatusOnConnect = true;
				this.gv.reader.StartReaderOnConnect = true;	
				
				this.gv.tags = new Dictionary<string, TagObject> ();
				
				LoadPreferences();
			}
			
			// Attached on every creation because OnRetainNonConfigurationInstance detached them
			// from the previous instance; the reader otherwise keeps calling into the old
			// activity.
			this.gv.reader.CommandCompleteEvent += CommandCompleteEventHandler;
			this.gv.reader.TagEventReportEvent += TagEventReportEventHandler;	
			this.gv.reader.SocketDisconnectedEvent += SocketDisconnectedEventHandler;
			this.gv.reader.SocketConnectErrorEvent += SocketConnectErrorEventHandler;			
			
			// Set our view from the "main" layout resource
			SetContentView (Resource.Layout.Main);
			
			// Get our view components
			tvConnectionStatus = FindViewById<TextView> (Resource.Id.tvConnectionStatus);
			tagView = FindViewById<TableLayout>(Resource.Id.tagView);
			
			Button button = FindViewById<Button> (Resource.Id.btnConnectDisconnect);	
			button.Click += btnConnectDisconnectClicked;
			
			// Restores the last status text kept in gv, so a recreated screen shows the same
			// connection state.
			SetConnectionStatusText(this.gv.ConnectionStatusText);
			
			UpdateTagView();			
		}		

		
		void SocketConnectErrorEventHandler (object sender, EventArgs e)
		{
			MakeToast("Socket Connect Error");
		}
		
		/// <summary>
		/// Any key change reloads the address; only a change to the address key also drops the
		/// connection, and reconnecting is left to the button.
		/// </summary>
		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key) 
		{		
			LoadPreferences();
			if (key=="IP_Address_Pref") // if ip address has changed, disconnect and user can manually reconnect.
			{
				this.gv.reader.Disconnect();
			}
		}
		
		/// <summary>
		/// Detaches this instance's handlers before the reader moves to the new instance, which
		/// re-attaches its own in OnCreate.
		/// </summary>
		public override Java.Lang.Object OnRetainNonConfigurationInstance ()
		{
			// remove listeners
			this.gv.reader.CommandCompleteEvent -= CommandCompleteEventHandler;
			this.gv.reader.TagEventReportEvent -= TagEventReportEventHandler;		
			this.gv.reader.SocketDisconnectedEvent -= SocketDisconnectedEventHandler;
			this.gv.reader.SocketConnectErrorEvent -= SocketConnectErrorEventHandler;
			return gv;
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			this.m_preferences.UnregisterOnSharedPreferenceChangeListener(this);
			// When not finishing, the activity is being recreated and the retained reader must
			// stay connected, so it is left alone.
			if (this.IsFinishing) // left for good: no new instance takes the reader over
			{
				this.gv.reader.CommandCompleteEvent -= CommandCompleteEventHandler;
				this.gv.reader.TagEventReportEvent -= TagEventReportEventHandler;
				this.gv.reader.SocketDisconnectedEvent -= SocketDisconnectedEventHandler;
				this.gv.reader.SocketConnectErrorEvent -= SocketConnectErrorEventHandler;
				this.gv.reader.Disconnect();
			}
		}
		
		
		/// <summary>
		/// Dropping the socket empties the tag list, so the table shrinks to its header row.
		/// </summary>
		void SocketDisconnectedEventHandler (object sender, EventArgs e)
		{
			this.gv.tags.Clear();
			UpdateTagView();
			SetConnectionStatusText(GetString(Resource.String.disconnected));
		}
					
		/// <summary>
		/// RefreshTagObject posts each tag to the UI thread when called off it; those posts are
		/// queued before the redraw that UpdateTagView posts, so the redraw sees every tag of the
		/// report.
		/// </summary>
		void TagEventReportEventHandler (object sender, Report.ReportEventArgs args)
		{			
			
			Report.tagEventReport tagReport = (Report.tagEventReport) args.ReportObject;
			
			foreach (TagObjectSource source in tagReport.Sources)
			{
				foreach (TagObject tag in source.Tags)
				{					
					RefreshTagObject( tag );
				}
			}
			
			UpdateTagView();				
		}
		
					
		/// <summary>
		/// Only the greeting command changes the UI; its configuration ID and type fill the two
		/// placeholders of the connected_full string.
		/// </summary>
		void CommandCompleteEventHandler (object sender, CommandCompleteEventArgs args)
		{
			CommandObject commandObject = args.CommandObject;			
			CommandIdentifiers commandID = args.CommandObject.CommandIdentifier;
			
			hostGreetings helloObj;
			string hello;	
			
			switch (commandID)
			{
			/// set connection status text
			case CommandIdentifiers.hostGreetings:
				helloObj = (hostGreetings) commandObject;
				hello = string.Format(GetString(Resource.String.connected_full),helloObj.value_configID, helloObj.value_configType);
				SetConnectionStatusText(hello);
				break;
			}						
			
		}			
		
		/// <summary>
		/// The button toggles: disconnects when the reader reports a connection, otherwise connects
		/// to the address last loaded from preferences.
		/// </summary>
		void btnConnectDisconnectClicked (object sender, EventArgs e)
		{
			if (this.gv.reader.Connected){
				this.gv.reader.Disconnect();
			} else {				
				MakeToast("Attempting to connect to reader at '" + this.gv.ipAddress + "'");
				this.gv.reader.Connect(this.gv.ipAddress);				
			}
		}
		
		/// <summary>
		/// Callable from reader event threads because the toast is built and shown on the UI
		/// thread.
		/// </summary>
		public void MakeToast(string message)
		{
			this.RunOnUiThread(() => 
			    {
					Context context = this.ApplicationContext;
					Toast toast = Toast.MakeText (context, message, ToastLength.Short);
					toast.Show ();
				});
			
		}
		
		// loads preferences and sets to global variables
		private void LoadPreferences()
		{
			// retrive values from preference store
			this.gv.ipAddress = this.m_preferences.GetString("IP_Address_Pref", GetString(Resource.String.DefaultIpAddress));			
		}
		
		
		/// <summary>
		/// Re-posts itself to the UI thread when called elsewhere, so the dictionary is only
		/// changed on the UI thread; a failing post drops the tag silently.
		/// </summary>
		private void RefreshTagObject( TagObject tag )
		{
				if ( Android.OS.Looper.MyLooper() != Android.OS.Looper.MainLooper ) 
				{
					try {
						this.RunOnUiThread(() => RefreshTagObject(tag));
						return;
					} catch( Exception ) {					
						return;					
					}
				} 
			
			// Exported removes the tag; every other listed event type stores the latest report for
			// that ID, and a type not listed leaves the dictionary unchanged.
			switch (tag.EventType)
			{
			case TagEvents.None:
				InsertOrUpdateTag(tag);
				break;			
			case TagEvents.Exported:
				RemoveTag(tag);
				break;
			case TagEvents.Lost:
				InsertOrUpdateTag(tag);
				break;
			case TagEvents.StateChanged:
				InsertOrUpdateTag(tag);
				break;
			case TagEvents.Observed:
				InsertOrUpdateTag(tag);
				break;
			case TagEvents.Announced:
				InsertOrUpdateTag(tag);
				break;			
			case TagEvents.Error:
				InsertOrUpdateTag(tag);
				break;					
			case TagEvents.AccessError:
			case TagEvents.NXPEASAlarm:
			case TagEvents.Authentication:
			case TagEvents.TagStateChanged:
			case TagEvents.PasswordKeyChanged:
			case TagEvents.BufferOverflow:
				InsertOrUpdateTag(tag);
				break;				
			}
			
		}
		
		/// <summary>
		/// With UpdateOnly true only known tags get their changing values copied in, and unknown
		/// IDs are ignored; otherwise each tag goes through the event-type handling, and both end
		/// in one redraw.
		/// </summary>
		private void UpdateTagView(List<TagObject> ListOfTagsToUpdate, bool UpdateOnly)
		{
				if ( Android.OS.Looper.MyLooper() != Android.OS.Looper.MainLooper ) 
				{
					try {
						this.RunOnUiThread(() => UpdateTagView(ListOfTagsToUpdate, UpdateOnly));
						return;
					} catch( Exception ) {					
						return;					
					}
				}	
			
			foreach (TagObject tag in ListOfTagsToUpdate)
			{
				if (UpdateOnly)
					UpdateTagValues(tag);
				else
					RefreshTagObject(tag);
			}
			
			UpdateTagView();
		}
		
		/// <summary>
		/// Rebuilds the whole table from gv.tags on each call rather than patching rows, so row
		/// order follows the dictionary's enumeration.
		/// </summary>
		private void UpdateTagView()
		{
				if ( Android.OS.Looper.MyLooper() != Android.OS.Looper.MainLooper ) 
				{
					try {
						this.RunOnUiThread(() => UpdateTagView());
						return;
					} catch( Exception ) {					
						return;					
					}
				}			
			
			// Header row with six columns: event type, source, time, unknown, antenna and RSSI.
			tagView.RemoveAllViews();
			
			TableRow row = new TableRow (this);
			TextView tv = new TextView (this);			
			
			tv.Text = GetText(Resource.String.EventType);	
			tv.SetPadding(0, 0, 10, 0);
			row.AddView(tv);		
			
			tv = new TextView (this);			
			tv.Text = GetText(Resource.String.Source);
			tv.SetPadding(0, 0, 10, 0);
			row.AddView(tv);		
			
			tv = new TextView (this);			
			tv.Text = GetText(Resource.String.Time);
			tv.SetPadding(0, 0, 10, 0);
			row.AddView(tv);						
		
			tv = new TextView (this);			
			tv.Text = GetText(Resource.String.unknown);
			tv.SetPadding(0, 0, 10, 0);
			row.AddView(tv);							
		
			tv = new TextView (this);			
			tv.Text = GetText(Resource.String.Antenna);
			tv.SetPadding(0, 0, 10, 0);
			row.AddView(tv);		
			
			tv = new TextView (this);						
			tv.Text = GetText(Resource.String.rSSi);
			tv.SetPadding(0, 0, 10, 0);
			row.AddView(tv);		
			
			row.SetBackgroundColor(Color.DarkBlue);
			
			tagView.AddView (row);
			
			// Any exception while adding tag rows stops the rebuild, leaving the header and the
			// rows added so far.
			try {
			
			foreach (TagObject tag in this.gv.tags.Values)
			{
				row = new TableRow (this);						
				tv = new TextView (this);
				// Falls back to new layout params when the view has none, so the span can be set.
				TableRow.LayoutParams tv_params = (TableRow.LayoutParams) tv.LayoutParameters;
					if (tv_params == null) 
					{
						tv_params = new TableRow.LayoutParams();
					}	
					// The tag ID cell spans five columns on a row of its own, colored by event
					// type.
					tv_params.Span = 5;
				tv.LayoutParameters = tv_params;
				tv.Text = tag.tagID;
				
				switch (tag.EventType)
				{
				case TagEvents.Observed:
					tv.SetTextColor(Color.DarkGreen);
					break;
				case TagEvents.StateChanged:
					tv.SetTextColor(Color.DarkCyan);
					break;
				case TagEvents.Announced:
					tv.SetTextColor(Color.DarkBlue);
					break;			
				case TagEvents.Lost:
					tv.SetTextColor(Color.Gray);
					break;
				case TagEvents.Exported:
					tv.SetTextColor(Color.Purple);
					break;
				case TagEvents.None:
					tv.SetTextColor(Color.Yellow);
					break;			
				case TagEvents.Error:
					tv.SetTextColor(Color.Orange);
					break;
				case TagEvents.BufferOverflow:
					tv.SetTextColor(Color.Red);
					break;
				case TagEvents.AccessError:
				case TagEvents.NXPEASAlarm:
				case TagEvents.Authentication:
				case TagEvents.TagStateChanged:
				case TagEvents.PasswordKeyChanged:
					tv.SetTextColor(Color.Black);
					break;											
				}		
				
				row.AddView(tv);
				tagView.AddView(row);

				// Detail row filling the six header columns in order; a missing source name shows
				// as a dash.
				row = new TableRow (this);			
				tv = new TextView (this);		
				tv.Text = tag.eventTypeString;
				tv.SetPadding(0, 0, 10, 0);
				row.AddView(tv);			
								
				tv = new TextView (this);	
				if (tag.sourceName != null){
					tv.Text = tag.sourceName;
				} else {
					tv.Text =  "-";
				}
				tv.SetPadding(0, 0, 10, 0);
				row.AddView(tv);
				
				tv = new TextView (this);
				tv.Text = tag.value_utcTimeAsDateTime.ToString ();
				tv.SetPadding(0, 0, 10, 0);
				row.AddView(tv);						
				
				tv = new TextView (this); // nothing to show under the unknown column
				tv.SetPadding(0, 0, 10, 0);
				row.AddView(tv);
				
				tv = new TextView (this);
				tv.Text = tag.antennaName;
				tv.SetPadding(0, 0, 10, 0);
				row.AddView(tv);
				
				tv = new TextView (this);
				tv.Text = tag.rSSI;
				tv.SetPadding(0, 0, 10, 0);
				row.AddView(tv);
				
				tagView.AddView(row);
				
				// One extra row per field with data, showing its name and its hex data converted
				// by RFIDConverter; fields with empty data get no row.
				if (tag.Fields != null)
				{
					foreach (TagField field in tag.Fields)
					{
						if (field.value_data.Length > 0)
						{
							row = new TableRow (this);			
							
							tv = new TextView (this);
							// Reuses the tag ID cell's params object, so field rows also span five
							// columns.
							tv_params.Span = 5;
							tv.LayoutParameters = tv_params;
							tv.Text = field.value_fieldName + " = '" + RFIDConverter.HexStringToString(field.value_data) + "'";
							row.AddView(tv);
							
							tagView.AddView(row);
						}
					}
				}
				
			}         //         foreach (TagObject tag in gv.tags.Values)

			} catch( Exception ) {					
				return;					
			}				
			
		}
		
		/// <summary>
		/// Copies event type, RSSI, antenna and time into the stored object, keeping its other
		/// values such as fields and source.
		/// </summary>
		private void UpdateTagValues(TagObject tag)
		{
			string tagID = tag.tagID;
			if (this.gv.tags.ContainsKey(tagID))
			{
				this.gv.tags[tagID].EventType = tag.EventType;
				this.gv.tags[tagID].rSSI = tag.rSSI;
				this.gv.tags[tagID].antennaName = tag.antennaName;
				this.gv.tags[tagID].utcTime = tag.utcTime;
			}
		}
		
		/// <summary>
		/// Replaces the whole stored object, so a newer report also replaces the fields and source
		/// shown for that ID.
		/// </summary>
		private void InsertOrUpdateTag(TagObject tag)
		{
			string tagID = tag.tagID;
			if (this.gv.tags.ContainsKey(tagID))
			{
				this.gv.tags[tagID] = tag;
			} else {
				try
				{
					this.gv.tags.Add(tagID, tag);
				} 
				catch (ArgumentException) {
					 this.gv.tags[tagID] = tag;
				}
				catch (System.Exception ex)
				{
					this.MakeToast("Exception:" + ex.Message);
				}
			}
		}
		
		private void RemoveTag(TagObject tag)
		{
			string tagID = tag.tagID;
			
			// Removing a tag that is not stored does nothing.
			if (this.gv.tags.ContainsKey(tagID))
			{
				this.gv.tags.Remove(tagID);
			}
		}
		
		// set the text label displayed in app
		private void SetConnectionStatusText(string text)
		{
			// Kept in gv so a recreated activity can show it again; the label itself is set on the
			// UI thread because reader events call this from other threads.
			this.gv.ConnectionStatusText = text;
			this.RunOnUiThread(() => {this.tvConnectionStatus.Text = text;});
		}
		
		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.menu, menu);
			return true;
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			return base.OnPrepareOptionsMenu(menu);			
		}
		
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
			// Disconnects and sends the task to the back without finishing the activity.
			case Resource.Id.menu_close:		
				this.gv.reader.Disconnect();
				this.MoveTaskToBack(true);
				return true;
			case Resource.Id.menu_preferences:
				this.StartActivity( new Intent(this, typeof(ActivityPreference)) );
				return true;
			default:
				return base.OnOptionsItemSelected (item);
			}
			
		}
		
	}
	
	/// <summary>
	/// Shows the preference screen from the Preferences resource; edits reach ActivityMain through
	/// its listener on the default shared preferences.
	/// </summary>
	[Activity (Label = "Preferences")]			
	public class ActivityPreference : Android.Preferences.PreferenceActivity,ISharedPreferencesOnSharedPreferenceChangeListener
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			AddPreferencesFromResource (Resource.Layout.Preferences);	
		}

		/// <summary>
		/// Listens on this activity's private preferences only while it is in the foreground;
		/// registration and removal stay paired across resume and pause.
		/// </summary>
		protected override void OnResume ()
		{
			base.OnResume ();
			this.GetPreferences (FileCreationMode.Private).RegisterOnSharedPreferenceChangeListener (this);
		}
		
		protected override void OnPause ()
		{
			base.OnPause ();
			this.GetPreferences (FileCreationMode.Private).UnregisterOnSharedPreferenceChangeListener (this);
		}
		
		/// <summary>
		/// Empty: this activity takes no action of its own when a preference changes.
		/// </summary>
		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key) 
		{
		}
		
	}
}
