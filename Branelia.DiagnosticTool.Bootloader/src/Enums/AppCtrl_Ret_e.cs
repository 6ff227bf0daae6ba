/*
 * Result codes of application control calls; zero means success.
 */
namespace Branelia.DiagnosticTool.Bootloader.Enums
{
	public enum AppCtrl_Ret_e
	{
		APPCTRL_RET_OK = 0,
		APPCTRL_RET_ERR = 1,
		APPCTRL_RET_ERR_NULLPOINTER = 2
	}
}
