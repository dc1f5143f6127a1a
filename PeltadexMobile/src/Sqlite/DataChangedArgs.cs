using System;

namespace Peltadex.Mobile.Sqlite
{
	/// <summary>
	/// One changed row: its table and rowid (-1 when a caller reports a whole table).
	/// </summary>
	public class DataChangedArgs : EventArgs
	{
		public DataChangedArgs(ChangeType changeType, string tableName, long rowId)
		{
			ChangeType = changeType;
			TableName = tableName;
			RowId = rowId;
		}

		public ChangeType ChangeType { get; private set; }
		public string TableName { get; private set; }
		public long RowId { get; private set; }
	}
}
