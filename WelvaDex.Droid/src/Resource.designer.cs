#pragma warning disable 1591

namespace WelvaDex.Droid
{
	public partial class Resource
	{
    public partial class Style
		{
			
			static Style()
			{
                Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}

		public class Xml
		{
			
			// aapt resource value: 2131165184
			public const int file_paths = 2131165184;
			static Xml()
			{
                Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
    }
}
#pragma warning restore 1591
