namespace Sgry.TelnoRix.AiBEdit
{
	/// <summary>
	/// An operation of AiBEdit that a menu item or key runs on the application.
	/// </summary>
	delegate void AiBEditAction( AppLogic appLogic );
}
