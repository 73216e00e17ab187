#pragma warning disable 1591

namespace com.milavo.android.app.RF670R_Demo
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int Icon = 2130837504;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public class Id
		{
			
			// aapt resource value: 0x7f060002
			public const int ScreenName = 2131099650;
			
			// aapt resource value: 0x7f060001
			public const int imageView1 = 2131099649;
			
			// aapt resource value: 0x7f060000
			public const int linearLayout1 = 2131099648;
			
			// aapt resource value: 0x7f060003
			public const int scrollView1 = 2131099651;
			
			// aapt resource value: 0x7f060004
			public const int tagView = 2131099652;
			
			// aapt resource value: 0x7f060005
			public const int linearLayout2 = 2131099653;
			
			// aapt resource value: 0x7f060006
			public const int btnConnectDisconnect = 2131099654;
			
			// aapt resource value: 0x7f060007
			public const int tvConnectionStatus = 2131099655;
			
			// aapt resource value: 0x7f060008
			public const int menu_preferences = 2131099656;
			
			// aapt resource value: 0x7f060009
			public const int menu_close = 2131099657;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int Main = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Preferences = 2130903041;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public class Menu
		{
			
			// aapt resource value: 0x7f050000
			public const int menu = 2131034112;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public class String
		{
			
			// aapt resource value: 0x7f04000f
			public const int Antenna = 2130968591;
			
			// aapt resource value: 0x7f04000a
			public const int DefaultIpAddress = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int EventType = 2130968587;
			
			// aapt resource value: 0x7f040008
			public const int IP_Address_Label = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int IP_Address_summary = 2130968585;
			
			// aapt resource value: 0x7f040006
			public const int Menu_Close = 2130968582;
			
			// aapt resource value: 0x7f040005
			public const int Menu_Preferences = 2130968581;
			
			// aapt resource value: 0x7f04000c
			public const int Source = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int Time = 2130968589;
			
			// aapt resource value: 0x7f040000
			public const int app_name = 2130968576;
			
			// aapt resource value: 0x7f040004
			public const int connected_full = 2130968580;
			
			// aapt resource value: 0x7f040007
			public const int controller_preferences = 2130968583;
			
			// aapt resource value: 0x7f040003
			public const int disconnected = 2130968579;
			
			// aapt resource value: 0x7f040010
			public const int rSSi = 2130968592;
			
			// aapt resource value: 0x7f040002
			public const int reader_address = 2130968578;
			
			// aapt resource value: 0x7f040001
			public const int toggle = 2130968577;
			
			// aapt resource value: 0x7f04000e
			public const int unknown = 2130968590;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
