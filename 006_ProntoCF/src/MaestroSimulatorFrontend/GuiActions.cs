namespace MaestroSimulatorFrontend
{
	/// <summary>
	/// What a menu entry asks the application to do.
	/// </summary>
	public enum GuiActions
	{
		Unimplemented,
		Exit,
		Fullscreen,
		View50,
		View100,
		View200,
		SaveScreenShot,
		ResetDevice,
		ResetDeviceWithProntoScript,
		ResetDeviceWithoutProntoScript,
		GotoCalibrationMode,
		GotoDiagnosticsMode,
		ProntoScriptConsole,
		ProntoScriptDebugger,
		About
	}
}
