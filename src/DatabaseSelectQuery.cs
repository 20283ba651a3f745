/*
 * Runs a SQL select as a Unity coroutine so a large result can be read over several frames.
 * request makes the component from a prefab, stores the SQL and callback, and hands it to
 * QueryStack. execute then reads rows until none remain, passes them all to the callback and sets
 * IsComplete. abort and terminate both end with suicide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QueryStack;
using UnityLibs;

public class DatabaseSelectQuery : MyMonoBehaviour, IQuery {
	[SerializeField, Range(1, 10000)]
	int asyncSpeed; // 한번에 처리하는 쿼리 반복의 수

	List<string> Sql {
		get; set;
	}

	Action<ArrayList> Callback {
		get; set;
	}

	IEnumerator Routine {
		get; set;
	}

	public bool IsComplete {
		get; private set;
	}

	public static void request( List<string> sql, Action<ArrayList> callback ) {
		var instance = PrefabFactory.create( "Prefabs/Database/DatabaseSelectQuery", "DatabaseSelectQuery", null, true ).GetComponent<DatabaseSelectQuery>();
		instance.Sql = sql;
		instance.Callback = callback;
		QueryStack.QueryStack.Instance.request( instance );
	}

	void Awake() {
	}
	
	public void execute() {
		// Only the first statement is run; an empty list throws here.
		Routine = get( Sql[ 0 ] );
		StartCoroutine( Routine );
	}

	public void abort() {
		Logger.debug( "[DatabaseSelectQuery] Aborted" );
		// Disposing the coroutine releases a query that is still open.
		( Routine as IDisposable )?.Dispose();
		suicide();
	}

	public void terminate() {
		Logger.debug( "[DatabaseSelectQuery] Terminated" );
		suicide();
	}

	IEnumerator get( string sql ) {
		int count = 0;

		var result = new ArrayList();

		using ( var query = Database.Instance.createQuery( sql ) ) {
			while ( query.Query.Step() ) {
				result.Add( query.getRecord() );

				// 일정 횟수 반복하고 잠시 대기..
				if ( ++count > asyncSpeed ) {
					// Because of the pre-increment with >, a pause comes after asyncSpeed+1 rows:
					// 101 when asyncSpeed is 100.
					count = 0;
					yield return result;
				}
			}
		}

		// Runs after the using block has disposed the query.
		Callback( result );
		IsComplete = true;
	}
}
