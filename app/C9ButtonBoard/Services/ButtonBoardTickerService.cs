/*
 * Runs scrolling text tickers on the button board. Each ticker holds a slot index in
 * _tickersOnBoard. Every read or change of that dictionary runs as an action on the synchronizer
 * queue at Super priority, which serializes them. StartTicker claims a slot, sends the text to the
 * device and sets two timers: one for when the text has crawled its own length ("fully out"), and
 * one for when it would have crossed the whole board ("phase 2"). A one-shot ticker is disabled at
 * fully-out and removed at phase 2. A repeating ticker only switches to phase 2 and stays until
 * CancelTicker removes it.
 */
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using DrameNix.Common.Concurrency;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace C9ButtonBoard.Services
{
    public class ButtonBoardTickerService
    {
        /// <summary>
        /// There are 12 buttons of 10 characters each, and the text advances one character every
        /// 100 ms. All durations below are derived from these values.
        /// </summary>
        private const int CHAR_PER_BB_BUTTON = 10;
        private const int TOTAL_BB_BUTTONS = 12;
        private const int TickerStepMilliseconds = 100;
        private const int TickerRepeatCycleMilliseconds = 4300;

        private readonly IButtonBoardService _buttonBoardService;
        private readonly ITaskFactory _taskFactory;

        private readonly Dictionary<int, Ticker> _tickersOnBoard = new Dictionary<int, Ticker>();

        public ButtonBoardTickerService(IButtonBoardService buttonBoardService, ITaskFactory taskFactory) {
            _buttonBoardService = buttonBoardService;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// Returns false when no ticker holds the index or it has not yet fully scrolled out.
        /// Otherwise it disables the slot and waits a pessimistic display time. It then runs the
        /// unstarted removal task on the queue and returns whether Remove found the entry.
        /// </summary>
        public async Task<bool> CancelTicker(Ticker ticker) {
            var indexToCancel = ticker.Index;
            if (!_tickersOnBoard.ContainsKey(indexToCancel))
                return false;
            if (!_tickersOnBoard[indexToCancel].IsFullyOut)
                return false;
            var expiredTask = TickerExpired(indexToCancel);
            SetTicker(false, indexToCancel, string.Empty);
            // The delay is computed while the ticker is still in the dictionary, so it uses the
            // current phase rather than zero.
            await _taskFactory.DelayAndContinue(GetTickerDisplayTimePessimistic(_tickersOnBoard[indexToCancel]), _ => {
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => {
                    expiredTask.RunSynchronously();
                }, QueuePriority.Super);
            });
            return await expiredTask;
        }

        /// <summary>
        /// The task is created unstarted and run synchronously on the queue thread. This makes the
        /// slot lookup and the Add atomic with respect to other ticker actions. It returns null
        /// when the requested slot is already taken.
        /// </summary>
        public async Task<Ticker> StartTicker(string text, bool oneShot = false, int? index = null) {
            var realText = EnforceTickerLimitations(text, oneShot);
            var task = new Task<Ticker>(() => {
                if (!index.HasValue) {
                    // Picks the first free slot in 0 through 7. If all eight are taken,
                    // FirstOrDefault returns 0, that slot is occupied, and the check below returns
                    // null.
                    index = Enumerable.Range(0, 8).FirstOrDefault(n => !_tickersOnBoard.ContainsKey(n));
                }
                if (_tickersOnBoard.ContainsKey(index.Value))
                    return null;
                var newTicker = new Ticker(realText, index.Value, oneShot);
                _tickersOnBoard.Add(index.Value, newTicker);
                SetTicker(true, index.Value, realText);
                // For example, a 20-character text is fully out after 20 × 100 = 2000 ms and
                // reaches phase 2 after (11 × 10 + 20) × 100 = 13000 ms.
                _taskFactory.DelayAndContinue(TickerToCrawlOwnLength(newTicker), _ => TickerFullyOut(index.Value, oneShot));
                _taskFactory.DelayAndContinue(TickerToFullyDisappearPhase1(newTicker), _ => TickerEnterPhase2(index.Value, oneShot));
                return newTicker;
            });
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => {
                task.RunSynchronously();
            }, QueuePriority.Super);
            return await task;
        }

        private string EnforceTickerLimitations(string text, bool oneShot) {
            // The limit is 43 characters for a one-shot ticker and 47 otherwise. A leading space
            // is added when the text does not already start with whitespace, and the result is
            // then truncated. For example, 50 characters become 51 with the space and are cut to
            // 47. Null stays null and empty stays empty.
            var limit = oneShot ? 43 : 47;
            var newText = !string.IsNullOrEmpty(text) && !char.IsWhiteSpace(text[0]) ? " " + text : text;
            return newText?.Substring(0, Math.Min(limit, newText.Length));
        }

        private TimeSpan GetTickerDisplayTimePessimistic(Ticker ticker) {
            // Returns zero for a null ticker or one no longer on the board, so callers do not wait
            // for removed tickers.
            if (ticker == null || !_tickersOnBoard.ContainsValue(ticker))
                return TimeSpan.Zero;
            return ticker.IsFirstPhase ? TickerToFullyDisappearPhase1(ticker) : TickerToFullyDisappearPhase2(ticker);
        }

        private void SetTicker(bool isEnabled, int index, string text) {
            // If the queue is missing or not started, the command is dropped without an error.
            if (_buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue == null ||
                !_buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.IsStarted)
                return;
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(SetTickerAction, isEnabled, index, text, QueuePriority.Super);
        }

        private void SetTickerAction(bool isEnabled, int index, string text) {
            // Enable is sent as 1 or 0, and the slot index is sent as a single byte.
            var cmd = new clo_packet_ticker_t {
                command = (int)clo_command.CLO_COMMAND_SET_TICKER,
                enable = (byte)(isEnabled ? 1 : 0),
                index = (byte)index,
                text = text
            };
            _buttonBoardService.Device.SendToDevice(cmd);
        }

        private void TickerEnterPhase2(int index, bool oneShot) {
            if (oneShot) {
                // A one-shot ticker is removed from the dictionary once it would have left the
                // board.
                _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => TickerExpired(index).RunSynchronously(), QueuePriority.Super);
                return;
            }
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => {
                if (_tickersOnBoard.ContainsKey(index))
                    _tickersOnBoard[index].IsFirstPhase = false;
            }, QueuePriority.Super);
        }

        private Task<bool> TickerExpired(int index) {
            // Returned unstarted, so callers decide when and on which thread it runs. Remove
            // returns false if the slot is already empty.
            return new Task<bool>(() => _tickersOnBoard.Remove(index));
        }

        private void TickerFullyOut(int index, bool oneShot) {
            if (oneShot) {
                // Only a one-shot ticker is switched off on the device as soon as its text has
                // passed. Repeating tickers keep scrolling.
                SetTicker(false, index, string.Empty);
            }
            _buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() => {
                if (_tickersOnBoard.ContainsKey(index))
                    _tickersOnBoard[index].IsFullyOut = true;
            }, QueuePriority.Super);
        }

        private TimeSpan TickerToCrawlOwnLength(Ticker ticker) {
            return TimeSpan.FromMilliseconds(ticker.Text.Length * TickerStepMilliseconds);
        }

        private TimeSpan TickerToFullyDisappearPhase1(Ticker ticker) {
            // This is the time for the text to cross the other 11 buttons plus its own length. For
            // example, 20 characters give (110 + 20) × 100 = 13000 ms.
            return TimeSpan.FromMilliseconds(((TOTAL_BB_BUTTONS - 1) * CHAR_PER_BB_BUTTON + ticker.Text.Length) * TickerStepMilliseconds);
        }

        private TimeSpan TickerToFullyDisappearPhase2(Ticker ticker) {
            // Own crawl time plus one 4300 ms repeat cycle. For example, 20 characters give 2000 +
            // 4300 = 6300 ms.
            return TickerToCrawlOwnLength(ticker).Add(TimeSpan.FromMilliseconds(TickerRepeatCycleMilliseconds));
        }
    }
}
