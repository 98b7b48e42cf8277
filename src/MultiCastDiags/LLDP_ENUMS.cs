/*
 * Transmit-state and admin-status enums, each with a single value.
 */
namespace MultiCastDiags
{
	public enum TxStatesEnum
	{
		TxIdle
	}

	public enum AdminStatusEnum
	{
		TxAndRx
	}
}
