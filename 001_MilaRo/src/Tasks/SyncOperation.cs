/*
 * Per-item sync actions: add, delete, update, skip; values start at one.
 */
namespace MilaRo.Tasks
{
	public enum SyncOperation
	{
		Add = 1,
		Delete,
		Update,
        Skip
	}
}
