/*
 * A generic tree node: a settable parent, plus a list of children with add, remove and count.
 */
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState
{
	public interface IParentChild<T>
	{
		T Parent { get; set; }

		IList<T> Children { get; }

		void Add(T connection);

		void Remove(T connection);

		int Count();
	}
}
