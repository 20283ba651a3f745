/*
 * Opens a SQLiteAsync database when constructed and closes it asynchronously on Dispose.
 */
using System;

public class SQLiteDBAsyncHelper : IDisposable {
	public delegate void OpenCallback( SQLiteAsync db);

	SQLiteAsync db;

	public SQLiteDBAsyncHelper( string path, OpenCallback callback = null ) {
		db = new SQLiteAsync();
		// The success flag is ignored, so the callback also runs after a failed open.
		db.Open( path, ( bool succeed, object state ) => {
			if ( callback != null )
				callback( db);
		}, null );
	}

	public SQLiteAsync DB {
		get { return db; }
		private set { db = value; }
	}

	public void Dispose() {
		db.Close( state => { }, null );
	}
}
