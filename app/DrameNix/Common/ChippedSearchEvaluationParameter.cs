/*
 * Carries one search request: its text, a completion source for the result, and a cancellation
 * source.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common
{
    public class ChippedSearchEvaluationParameter
    {
        public TaskCompletionSource<object> Tcs { get; set; }
        public CancellationTokenSource Cts { get; set; }
        public string SearchText { get; set; }

    }
}
