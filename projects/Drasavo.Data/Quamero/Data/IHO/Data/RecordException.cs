/*
 * Exception that can carry the offending record; Message appends ": record " and the record's
 * text, which is empty when no record is given.
 */
using System;

namespace Quamero.Data.IHO.Data
{
	public class RecordException : Exception
	{
		readonly object record;

		public RecordException(string message) : base(message)
		{
			this.record = null;
		}

		public RecordException(string message, object record) : base(message)
		{
			this.record = record;
		}

		public override string Message => $"{base.Message}: record {record}";
	}
}
