/*
 * One named value of a web service request, serialized as id and value.
 */
using System;

namespace WS_SOLVEREN
{
	public class ParamWebService_Solveren
	{
		public String id { get; set; } 
		public String value { get; set; }
	}
}
