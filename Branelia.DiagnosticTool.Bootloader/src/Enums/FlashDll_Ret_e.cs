/*
 * Result codes of a flash operation: zero is success, others name the failure.
 */
namespace Branelia.DiagnosticTool.Bootloader.Enums
{
	public enum FlashDll_Ret_e
	{
		FLASHDLL_RET_OK = 0,
		FLASHDLL_RET_ERR_FILE_OPEN = 1,
		FLASHDLL_RET_ERR_FILE_NOT_FOUND = 2,
		FLASHDLL_RET_ERR_UPLOAD = 3,
		FLASHDLL_RET_ERR_POWER = 4
	}
}
