#pragma warning disable 1591

namespace MU
{
	/// <summary>
	/// The update library's resource ids. The app's Resource.UpdateIdValues fills them in with the
	/// app's values, as for any library that brings its own layout.
	/// </summary>
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public partial class Id
		{
			public static int btnCancel;
			public static int btnUpdate;
			public static int infoLayout;
			public static int pbProgressBar;
			public static int txtInstructions;
			public static int txtProgress;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
		}

		public partial class Layout
		{
			public static int activity_prompt_user;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
		}

		public partial class String
		{
			public static int app_name;
			public static int promptuser_cancel;
			public static int promptuser_instructions;
			public static int promptuser_update;

			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
		}

		public partial class Style
		{
			public static int AppTheme;

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
		}
	}
}
#pragma warning restore 1591
