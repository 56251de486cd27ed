#pragma warning disable 1591

namespace caltarix.Droid {
	
	
	/// <summary>
	///  GENERATED FILE, DO NOT MODIFY 
	/// </summary>
	public partial class Resource {
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
