/*
 * Wraps one reference number string in an object whose value is fixed at construction.
 */
namespace QuabeVia.Components.ErrorHandling
{
	public class C9Ref
	{
		public string C9RefNum { get; }

		public C9Ref(string c9refNum) {
			C9RefNum = c9refNum;
		}
	}
}
