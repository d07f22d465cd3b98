/*
 * Runs scrolling text tickers on the button board and tracks them in a dictionary keyed by ticker
 * index. Each dictionary change and each device packet is queued on the board synchronizer's
 * priority queue, so all access to that shared state happens in queued actions. StartTicker
 * registers a ticker and arms two timers: one marks it fully out after it has crawled its own
 * length, the other ends its first phase or removes a one-shot ticker. CancelTicker only succeeds
 * once the fully-out timer has fired, and removes the entry after a pessimistic display delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameNix.Common.Concurrency;
using C9ButtonBoard.Contracts;
using QuabeVia.Components.ButtonBoard.UsbNew;

namespace QuabeVia.Components.ButtonBoard
{
    public class ButtonBoardTickerService
    {
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ITaskFactory _taskFactory;
        private const int CHAR_PER_BB_BUTTON = 10;
        private const int TOTAL_BB_BUTTONS = 12;
        private const int TickerStepMilliseconds = 100;
        private const int TickerRepeatCycleMilliseconds = 4300;

        /// <summary>
        /// Keyed by board ticker index; it is only read or written inside actions run from the
        /// synchronizer queue.
        /// </summary>
        private readonly Dictionary<int, Ticker> _tickersOnBoard = new Dictionary<int, Ticker>();

        public ButtonBoardTickerService(IButtonBoardService buttonBoardService, ITaskFactory taskFactory)
        {
            _buttonBoardService = buttonBoardService;
            _taskFactory = taskFactory;
        }
        
        /// <summary>
        /// Returns false when the index has no ticker or it has not yet crawled fully out;
        /// otherwise it disables the display at once and removes the entry after the remaining
        /// display time.
        /// </summary>
        public async Task<bool> CancelTicker(Ticker ticker)
        {
            var index = ticker.Index;
            
            if (!_tickersOnBoard.ContainsKey(index) || !_tickersOnBoard[index].IsFullyOut)
            {
                return false;
            }

            // A cold task; the removal only runs when the queued action calls RunSynchronously, so
            // awaiting it yields Remove's result.
            var expiredTask = TickerExpired(index);
            
            SetTicker(false, index, string.Empty);

            // The delay uses the ticker stored at that index, not the argument, to choose between
            // the phase 1 and phase 2 time.
            await _taskFactory.DelayAndContinue(GetTickerDisplayTimePessimistic(_tickersOnBoard[index]), _ =>
            {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => expiredTask.RunSynchronously());
            });
            
            return await expiredTask;
        }

        /// <summary>
        /// Returns null if the requested index, or every index 0 to 7, is already taken.
        /// </summary>
        public async Task<Ticker> StartTicker(string text, bool oneShot = false, int? index = null)
        {
            var realText = EnforceTickerLimitations(text, oneShot);
            
            // Built cold and run from the queue so the dictionary check, insert and timers happen
            // in queue order.
            var task = new Task<Ticker>(() =>
            {
                if (!index.HasValue)
                {
                    // FirstOrDefault yields 0 when all eight indices are used, so the ContainsKey
                    // check below then returns null.
                    index = Enumerable.Range(start: 0, count: 8).FirstOrDefault(n => !_tickersOnBoard.ContainsKey(n));
                }
                
                if (_tickersOnBoard.ContainsKey(index.Value))
                {
                    return null;
                }

                var ticker = new Ticker(realText, index.Value, oneShot);
                
                _tickersOnBoard.Add(index.Value, ticker);

                SetTicker(isEnabled: true, index.Value, realText);
                
                // For the text " Hello" (6 chars), fully out fires after 600 ms and phase 2 after
                // (110 + 6) * 100 = 11600 ms.
                _taskFactory.DelayAndContinue(TickerToCrawlOwnLength(ticker), _ => TickerFullyOut(index.Value, oneShot));
                _taskFactory.DelayAndContinue(TickerToFullyDisappearPhase1(ticker), _ => TickerEnterPhase2(index.Value, oneShot));
                
                return ticker;
            });

            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => task.RunSynchronously());
            
            return await task;
        }

        private string EnforceTickerLimitations(string text, bool oneShot)
        {
            var  maxTickerChars = oneShot ? 43 : 47;

            // Null text stays null and empty text stays empty; "abc" becomes " abc" and is then
            // cut to at most 43 or 47 chars.
            var textWithSpace = !string.IsNullOrEmpty(text) && !char.IsWhiteSpace(text[0]) ? " " + text : text;
            
            var realText = textWithSpace?.Substring(0, Math.Min(maxTickerChars, textWithSpace.Length));
            
            return realText;
        }

        /// <summary>
        /// Returns zero for a null ticker or one no longer on the board; after phase 1 it is crawl
        /// time plus 4300 ms, e.g. 600 + 4300 = 4900 ms for 6 chars.
        /// </summary>
        private TimeSpan GetTickerDisplayTimePessimistic(Ticker ticker)
        {
            var noTicker = ticker == null || !_tickersOnBoard.ContainsValue(ticker);
            if (noTicker)
            {
                return TimeSpan.Zero;
            }

            var isFirstPhase = ticker.IsFirstPhase;
            if (!isFirstPhase)
            {
                return TickerToFullyDisappearPhase2(ticker);
            }

            return TickerToFullyDisappearPhase1(ticker);
        }


        private void SetTicker(bool isEnabled, int index, string text)
        {
            // Nothing is sent while the queue is missing or not started.
            if (!(_buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue?.IsStarted ?? false))
            {
                return;
            }

            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue<bool, int, string>(SetTickerAction, isEnabled, index, text);
        }

        private void SetTickerAction(bool isEnabled, int index, string text)
        {
            var packet = new clo_packet_ticker_t
            {
                command = 84,
                index = (byte)index,
                text = text,
                enable = (byte)(isEnabled ? 1 : 0)
            };

            _buttonBoardService.Device.SendToDevice(packet);
        }
        
        private void TickerEnterPhase2(int index, bool oneShot)
        {
            if (oneShot)
            {
                // One-shot tickers are removed at this point instead of entering a second phase.
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => TickerExpired(index).RunSynchronously());
                return;
            }
            
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
            {
                if (_tickersOnBoard.ContainsKey(index))
                {
                    _tickersOnBoard[index].IsFirstPhase = false;
                }
            });
        }

        private Task<bool> TickerExpired(int index)
        {
            return new Task<bool>(() => _tickersOnBoard.Remove(index));
        }
        
        private void TickerFullyOut(int index, bool oneShot)
        {
            // One-shot text is switched off on the device as soon as it has crawled its own
            // length.
            if (oneShot)
            {
                SetTicker(false, index, string.Empty);
            }
            
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
            {
                if (_tickersOnBoard.ContainsKey(index))
                {
                    // This flag is what CancelTicker requires before it will remove a ticker.
                    _tickersOnBoard[index].IsFullyOut = true;
                }
            });
        }

        private TimeSpan TickerToCrawlOwnLength(Ticker ticker)
        {
            return TimeSpan.FromMilliseconds(ticker.Text.Length * TickerStepMilliseconds);
        }
        
        private TimeSpan TickerToFullyDisappearPhase1(Ticker ticker)
        {
            return TimeSpan.FromMilliseconds((110 + ticker.Text.Length) * TickerStepMilliseconds);
        }

        private TimeSpan TickerToFullyDisappearPhase2(Ticker ticker)
        {
            return TickerToCrawlOwnLength(ticker).Add(TimeSpan.FromMilliseconds(TickerRepeatCycleMilliseconds));
        }
    }
}
