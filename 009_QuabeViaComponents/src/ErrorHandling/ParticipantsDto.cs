/*
 * Holds a list of C9Ref participants, created empty at construction.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.ErrorHandling
{
	public class ParticipantsDto
	{
		public IList<C9Ref> Participants { get; }

		public ParticipantsDto() {
			Participants = new List<C9Ref>();
		}
	}
}
