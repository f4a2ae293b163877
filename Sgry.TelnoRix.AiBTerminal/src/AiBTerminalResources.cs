namespace Sgry.TelnoRix.AiBTerminal {
	using System;
	using System.Drawing;

	/// <summary>
	/// The program's resources.
	/// </summary>
	static class AiBTerminalResources {
		private static Icon _AppIcon;

		/// <summary>
		/// Gets the program's icon: a blank placeholder, since the icon art is missing.
		/// </summary>
		public static Icon AppIcon {
			get {
				if( _AppIcon == null ) {
					_AppIcon = Icon.FromHandle( new Bitmap(32, 32).GetHicon() );
				}
				return _AppIcon;
			}
		}
	}
}
