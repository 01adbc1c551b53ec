using PAL.StorageInterface.Interfaces;

namespace PAL.StorageInterface.SQLite
{
	public class SQLiteStorageFilter : StorageFilter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:SQLiteStorageFilter"/> class.
		/// </summary>
		public SQLiteStorageFilter()
		{

		}

		/// <summary>
		/// Executes the check whether the <paramref name="record"/> fulfills the <see cref="StorageFilter`1"/>.
		/// </summary>
		/// <returns><c>true</c>, if execute was successfuly, <c>false</c> otherwise.</returns>
		/// <param name="record">Record.</param>
		public override bool Execute(StorageRecord record)
		{
			// Always rejects, so no record passes this filter.
			return false;
		}
	}
}
