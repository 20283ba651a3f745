/*
 * Contract for table-backed models: schemas, serialization to columns, loading from named values.
 */
using System.Collections.Generic;

namespace UnityLibs {
	public interface IModel {
		string TableName {get;}
		List< Schema > Schemas {get;}
		List< Column > serialize();
		void deserialize( Dictionary< string, object > param );
	}
}
