/*
 * Drives the chat list shown through MathChatAdapter. Each On... method first calls
 * OnBeforeAddNewMessage to drop the busy message and cancel pending animation steps, then adds one
 * or more ChatMessage entries and calls NotifyDataSetChanged. Problem messages from OnNewProblem
 * and from solver submissions are tracked in _addedProblems, and TrimChat removes the oldest part
 * of the chat once more than ten are tracked. ShowBusyMessage appends one shared busy message, and
 * StartBusyAnnimation cycles its trailing dots through a chain of Handler callbacks. Reply texts
 * come from string resources, and several events pick one of them at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.OS;
using Java.Lang;
using DaldeNex.ServiceContract;
using Mathematics.MathEditor.Core;
using Math = System.Math;
using MathEditor = Mathematics.MathEditor;

namespace DaldeNex.MathPad.Droid
{
    class Chatbot
    {
        /// <summary>
        /// Limit on tracked problem messages. When an eleventh is added, TrimChat drops the oldest
        /// one and every chat message before the new oldest.
        /// </summary>
        private readonly int KeepLastNProblems = 10;
        /// <summary>
        /// Problem messages in the order they were added, oldest first. TrimChat walks the adapter
        /// from the start until it meets the first entry of this list.
        /// </summary>
        private readonly List<ChatMessage> _addedProblems = new List<ChatMessage>();
        private readonly Random _random = new Random();

        /// <summary>
        /// Posts the dot animation steps. It is set to null after an ObjectDisposedException and
        /// recreated in StartBusyAnnimation.
        /// </summary>
        private Handler _handler = new Handler();
        private readonly string[] _solveNewProblemMessages;
        private readonly string[] _incorrectSolutionMessages;
        private readonly string[] _correctSolutionMessages;
        private readonly string[] _uselessSolutionMessages;
        private readonly string[] _positiveKeepSolvingMessages;
        private readonly string[] _keepSolvingMessages;
        /// <summary>
        /// Delays in milliseconds between dot steps. The three-dot state waits _lastDotInterval
        /// (600) before it resets, and every other step waits 400.
        /// </summary>
        private int _normalInterval = 400;
        private int _lastDotInterval = 600;

        /// <summary>
        /// One instance is reused for every busy indicator, so OnBeforeAddNewMessage can remove it
        /// and ShowBusyMessage can test whether it is last.
        /// </summary>
        private readonly ChatMessage _busyChatMessage;
        private readonly MathChatAdapter _mathChatAdapter;
        private readonly IMathChatListener _listener;

        /// <summary>
        /// Last non-null problem type passed to OnNewProblem. A change of its Type makes the next
        /// problem announce the new type.
        /// </summary>
        private MathProblemTypeDto _lastProblemType;
        /// <summary>
        /// True after construction and after OnSolverLunch. The next OnNewProblem then clears the
        /// chat and uses the fixed new-problem text.
        /// </summary>
        private bool _firstProblemToSolve = true;
        /// <summary>
        /// Chooses the first-launch intro text once. Every later OnSolverLunch uses the relaunch
        /// text.
        /// </summary>
        private bool _firstSolverLunch = true;
        
        private readonly Context _context;

        /// <summary>
        /// Reads every reply text from resources once. The random picks below index into these
        /// fixed arrays of 7, 2, 3, 1, 3 and 3 entries.
        /// </summary>
        public Chatbot(Context context, MathChatAdapter mathChatAdapter, IMathChatListener listener)
        {
            _context = context;
            _mathChatAdapter = mathChatAdapter;
            _listener = listener;

            _busyChatMessage = new ChatMessage(null, null, false, ChatMessageTypes.Busy);

            _solveNewProblemMessages = new[]
            {
                context.GetString(Resource.String.ChatbotNewProblemToBeSolved),
                context.GetString(Resource.String.ChatbotNewProblemMaySeemMeaningless),
                context.GetString(Resource.String.ChatbotNiceNewProblemToBeSolved),
                context.GetString(Resource.String.ChatbotNiceNewProblemToBeSolved2),
                context.GetString(Resource.String.ChatbotNiceNewProblemToBeSolved3),
                context.GetString(Resource.String.ChatbotNiceNewProblemToBeSolved4),
                context.GetString(Resource.String.ChatbotNiceNewProblemToBeSolved5)
            };
            
            _incorrectSolutionMessages = new[]
            {
                context.GetString(Resource.String.ChatbotIncorrectSolutionPleaseTryAgain),
                context.GetString(Resource.String.ChatbotIncorrectSolutionYouCanAlwaysTryAgain)
            };
            
            _correctSolutionMessages = new[]
            {
                context.GetString(Resource.String.ChatbotCorrectSolutionAndYou),
                context.GetString(Resource.String.ChatbotCorrectSolutionNowTryNewProblem),
                context.GetString(Resource.String.ChatbotCorrectSolutionAndYouSolvedShorter),
            };
            
            _uselessSolutionMessages = new[]
            {
                context.GetString(Resource.String.ChatbotUselessSolutionAsThereIsNoAction),
            };
            
            _positiveKeepSolvingMessages = new[]
            {
                context.GetString(Resource.String.ChatbotPositiveKeepSolving),
                context.GetString(Resource.String.ChatbotPositiveKeepSolving2),
                context.GetString(Resource.String.ChatbotPositiveKeepSolving3),
            };
            
            _keepSolvingMessages = new[]
            {
                context.GetString(Resource.String.ChatbotKeepSolving),
                context.GetString(Resource.String.ChatbotKeepSolving3),
                context.GetString(Resource.String.ChatbotKeepSolving2),
            };
        }

        /// <summary>
        /// Replaces the whole chat with an intro message followed by a link-styled message. It also
        /// sets _firstProblemToSolve so that the next problem clears the chat again.
        /// </summary>
        public void OnSolverLunch()
        {
            OnBeforeAddNewMessage();
            ClearChat();

            ChatMessage introMessage;
            if (_firstSolverLunch)
            {
                _mathChatAdapter.Add(introMessage = new ChatMessage(
                    _context.GetString(Resource.String.ChatbotSolverLunchMessage), null, false,
                    ChatMessageTypes.Neutral));
                _firstSolverLunch = false;
            }
            else
            {
                _mathChatAdapter.Add(introMessage = new ChatMessage(
                    _context.GetString(Resource.String.ChatbotSolverReLunchMessage), null, false,
                    ChatMessageTypes.Neutral));
            }

            var examplesMessage = new ChatMessage($"<a href=\"?\">{_context.GetString(Resource.String.TakeMeToExamples)}</a>", null, false, ChatMessageTypes.Neutral);
            // The chained assignment gives both messages the same handler, so tapping either one
            // passes examplesMessage to _listener.OnTap.
            introMessage.ActionHandler = examplesMessage.ActionHandler += () => _listener.OnTap(examplesMessage);
            _mathChatAdapter.Add(examplesMessage);

            _mathChatAdapter.NotifyDataSetChanged();

            _firstProblemToSolve = true;
        }

        /// <summary>
        /// Empties the adapter and the problem list together, so TrimChat never looks for a problem
        /// that is no longer shown. It does not notify the adapter; the callers do.
        /// </summary>
        public void ClearChat()
        {
            _mathChatAdapter.RemoveAll();
            _addedProblems.Clear();
        }

        /// <summary>
        /// Builds one solution message: the action name as its text and all steps joined into one
        /// tree. Steps are separated by Equality or Equivalence operators, depending on
        /// SolutionFormat.
        /// </summary>
        public void OnSolved(SolverParametersDto solverParams, SolverResultDto solverResult)
        {
            OnBeforeAddNewMessage();

            string actionMessage = null;
            if (solverResult.Action != null)
            {
                actionMessage = solverResult.Action.Name;
            }

            IMathTreeElement mathTree = null;
            // With no steps the tree stays null, and the message carries only the action name,
            // with no bottom note.
            if(solverResult.Steps != null && solverResult.Steps.Any())
            {
                SolutionStepDto[] solutionSteps = solverResult.Steps.ToArray();
                mathTree = MathTree.StepsToMathTree(solutionSteps, MathTree.GetOperationType(solverResult));
            }

            var message = new ChatMessage(actionMessage, mathTree, false, ChatMessageTypes.Solution)
            {
                SolverParams = solverParams,
                SolverResult = solverResult
            };

            if (mathTree != null)
            {
                // A tree ending in "no solution" gets that note. Otherwise, one ending in "all
                // real numbers" gets that note, and any other tree gets none.
                if (MathEditor.Core.MathTreeTools.EndsWithNoSolution(mathTree))
                {
                    message.BottomMessage = _context.GetString(Resource.String.ChatbotNoSolution);
                }
                else if (MathEditor.Core.MathTreeTools.EndsWithAllRealNumbers(mathTree))
                {
                    message.BottomMessage = _context.GetString(Resource.String.ChatbotXIsRealNumbers);
                }
            }

            // Expanding is offered only when alternative actions exist. Otherwise ActionHandler
            // stays unset.
            if (solverResult.AlternativeActions != null && solverResult.AlternativeActions.Any())
            {
                message.ActionHandler = () => _listener.OnExpand(message);
            }

            // Rating passes the solver's request id along with the message.
            message.RateActionHandler = () => _listener.OnTap(message, solverResult.RequestId);

            message.RateAppActionHandler = () => _listener.OnSolved();

            _mathChatAdapter.Add(message);
            _mathChatAdapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// solverResult may be null, in which case the tap handler passes a null request id.
        /// </summary>
        public void OnNoSolution(SolverResultDto solverResult)
        {
            OnBeforeAddNewMessage();
            var message = new ChatMessage(_context.GetString(Resource.String.ChatbotCanNotSolveThisProblem), null, false, ChatMessageTypes.Pity);

            message.ActionHandler += () => _listener.OnTap(message, solverResult?.RequestId);

            _mathChatAdapter.Add(message);
            _mathChatAdapter.NotifyDataSetChanged();
        }

        public void OnSolvedByUser()
        {
            OnBeforeAddNewMessage();
            // Picks one of the three success texts at random.
            int idx = _random.Next(_correctSolutionMessages.Length);
            var message = _correctSolutionMessages[idx];
            _mathChatAdapter.Add(new ChatMessage(message, null, false, ChatMessageTypes.Success));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// IsAnswer switches the text from the steps wording to the answer wording. An empty or
        /// null MathMl yields a message with no tree.
        /// </summary>
        public void OnMathHelp(MathHelpDto mathHelp)
        {
            OnBeforeAddNewMessage();
            string message = _context.GetString(Resource.String.ChatbotSolvedInSteps);
            if (mathHelp.IsAnswer)
            {
                message = _context.GetString(Resource.String.ChatbotAnswerIs);
            }
            _mathChatAdapter.Add(new ChatMessage(message, 
                MathTree.ParseMathMl(mathHelp.MathMl), false, ChatMessageTypes.Help));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// The positive set is used when the user's step matches the recommended solution, and the
        /// plain set otherwise.
        /// </summary>
        public void OnKeepSolving(bool matchesRecommendedSolution)
        {
            OnBeforeAddNewMessage();
            string responseMessage;
            if (matchesRecommendedSolution)
            {
                int idx = _random.Next(_positiveKeepSolvingMessages.Length);
                responseMessage = _positiveKeepSolvingMessages[idx];
            }
            else
            {
                int idx = _random.Next(_keepSolvingMessages.Length);
                responseMessage = _keepSolvingMessages[idx];
            }
            
            _mathChatAdapter.Add(new ChatMessage(responseMessage, null, false, ChatMessageTypes.Positive));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Picks the wording for a new problem. The first problem after a reset clears the chat and
        /// uses the fixed text. After a type change or a help message, the fourth "nice" variant is
        /// used. In every other case a random one of seven is chosen.
        /// </summary>
        public void OnNewProblem(IMathTreeElement mathTree, MathProblemTypeDto problemType)
        {
            OnBeforeAddNewMessage();

            bool addVerb = false;
            // The announcement needs both types to be non-null and their Type strings to differ by
            // ordinal comparison. On the first problem this info message is removed again by
            // ClearChat below.
            if (_lastProblemType != null && problemType != null && !string.Equals(_lastProblemType.Type, problemType.Type))
            {
                _mathChatAdapter.Add(new ChatMessage(string.Format("{0} \"{1}\"", _context.GetString(Resource.String.NewProblemType), problemType.Name), null, false, ChatMessageTypes.Info));
                addVerb = true;
            }

            // The last message is read before any clearing, so a preceding help message still
            // selects the fourth variant.
            var lastChatMessage = _mathChatAdapter.Messages.LastOrDefault();
            if (lastChatMessage != null && lastChatMessage.MessageType == ChatMessageTypes.Help)
            {
                addVerb = true;
            }

            string newProblemMessage = _context.GetString(Resource.String.ChatbotNewProblemToBeSolved);

            if (_firstProblemToSolve)
            {
                ClearChat();
            }
            else if (addVerb)
            {
                newProblemMessage = _context.GetString(Resource.String.ChatbotNiceNewProblemToBeSolved4);
            }
            else
            {
                int idx = _random.Next(_solveNewProblemMessages.Length);
                newProblemMessage = _solveNewProblemMessages[idx];
            }
            
            var chatMessage = new ChatMessage(newProblemMessage, mathTree, false, ChatMessageTypes.Neutral);

            _mathChatAdapter.Add(chatMessage);
            _addedProblems.Add(chatMessage);
            // The new problem is added before trimming, so it is never among the removed messages.
            TrimChat();
            _mathChatAdapter.NotifyDataSetChanged();

            // A null type keeps the previous one, so later changes are still detected.
            _lastProblemType = problemType ?? _lastProblemType;
            _firstProblemToSolve = false;
        }

        /// <summary>
        /// Adds the user's own tree, then a busy message reading "Thinking" or "Checking". Only
        /// solver submissions are tracked as problems, so checked steps stay older messages that
        /// TrimChat may remove.
        /// </summary>
        public void OnUserMathTreeSubmit(IMathTreeElement mathTree, bool solver)
        {
            OnBeforeAddNewMessage();

            var chatMessage = new ChatMessage(null, mathTree, true, ChatMessageTypes.Neutral);
            _mathChatAdapter.Add(chatMessage);
            if (solver)
            {
                ShowBusyMessage(_context.GetString(Resource.String.Thinking));
            }
            else
            {
                ShowBusyMessage(_context.GetString(Resource.String.Checking));
            }
            if (solver)
            {
                _addedProblems.Add(chatMessage);
                TrimChat();
            }
            _mathChatAdapter.NotifyDataSetChanged();
        }

        public void OnIncorrectSolution()
        {
            OnBeforeAddNewMessage();
            // One of the two retry texts is chosen at random.
            int idx = _random.Next(_incorrectSolutionMessages.Length);
            var message = _incorrectSolutionMessages[idx];
            _mathChatAdapter.Add(new ChatMessage(message, null, false, ChatMessageTypes.Error));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        public void OnUselessSolution()
        {
            OnBeforeAddNewMessage();
            // The array has one entry, so this always yields the same text.
            int idx = _random.Next(_uselessSolutionMessages.Length);
            var message = _uselessSolutionMessages[idx];
            _mathChatAdapter.Add(new ChatMessage(message, null, false, ChatMessageTypes.Warning));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        public void OnUserSolutionEqualsProblem()
        {
            OnBeforeAddNewMessage();
            string message = _context.GetString(Resource.String.ChatbotYourSolutionEqualsTask);
            _mathChatAdapter.Add(new ChatMessage(message, null, false, ChatMessageTypes.Neutral));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        public void OnUserSolutionRepeat()
        {
            OnBeforeAddNewMessage();
            string message = _context.GetString(Resource.String.ChatbotProcessCurrentSolution);
            _mathChatAdapter.Add(new ChatMessage(message, null, false, ChatMessageTypes.Neutral));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// A WebApiProxyResponseException with non-empty Content shows that content as a Pity
        /// message. Any other exception, including one with empty content, shows the generic text
        /// joined with ". " as a CriticalError.
        /// </summary>
        public void OnError(System.Exception ex)
        {
            OnBeforeAddNewMessage();
            string message;
            ChatMessageTypes chatMessageType;
            if (ex is DaldeNex.WebApi.Client.WebApiProxyResponseException webApiExpt && !string.IsNullOrEmpty(webApiExpt.Content))
            {
                message = webApiExpt.Content;
                chatMessageType = ChatMessageTypes.Pity;
            }
            else
            {
                message = _context.GetString(Resource.String.ChatbotAnyProblems) + ". " + _context.GetString(Resource.String.PleaseReportTheProblem);
                chatMessageType = ChatMessageTypes.CriticalError;
            }
            _mathChatAdapter.Add(new ChatMessage(message, null, false, chatMessageType));
            _mathChatAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Removes the busy message and, because a null token is passed, clears every callback
        /// queued on the handler. This stops the dot chain, so no queued step keeps updating a
        /// message that is no longer shown.
        /// </summary>
        private void OnBeforeAddNewMessage()
        {
            _mathChatAdapter.Remove(_busyChatMessage);
            try
            {
                //NOTE: When the solving process was completed and onResume was called after several seconds,...
                //      ...this object may be disposed. So it is worth doing a check on its id.
                _handler?.RemoveCallbacksAndMessages(null);
            }
            catch (ObjectDisposedException)
            {
                // Left null so that StartBusyAnnimation creates a new Handler on its next start.
                _handler = null;
            }
        }

        /// <summary>
        /// Removes at most one tracked problem per call, so it runs after each tracked add. With
        /// eleven tracked, the first is dropped, and adapter messages are removed from the top
        /// until the new oldest problem is reached.
        /// </summary>
        private void TrimChat()
        {
            if (_addedProblems.Count > KeepLastNProblems && _addedProblems.Count > 1)
            {
                _addedProblems.RemoveAt(0);

                //NOTE: Remove all older messages that are before the oldest problem in _addedProblems list.
                var oldestMathTreeMessage = _addedProblems.First();
                // A snapshot is taken so that the removals do not alter the sequence being looped
                // over.
                var messages = _mathChatAdapter.Messages.ToArray();
                foreach (var message in messages)
                {
                    if (message == oldestMathTreeMessage)
                        break;
                    _mathChatAdapter.Remove(message);
                }
            }
        }

        public void ShowBusyMessage(string message)
        {
            // If the busy message is already last, nothing is restarted. Otherwise it is appended
            // with three dots and the dot chain begins.
            if (_mathChatAdapter.Messages.LastOrDefault() != _busyChatMessage)
            {
                _busyChatMessage.Message = message + "...";
                _mathChatAdapter.Add(_busyChatMessage);
                _mathChatAdapter.NotifyDataSetChanged();

                //NOTE: Maintain waiting effect for solver ...
                StartBusyAnnimation(_normalInterval);
            }
        }

        /// <summary>
        /// Each step schedules the next one. Starting from "Thinking...", the chain shows
        /// "Thinking." after 400 ms, "Thinking.." after 400 ms, and "Thinking..." after 400 ms,
        /// then holds 600 ms before returning to one dot.
        /// </summary>
        private void StartBusyAnnimation(int interval)
        {
            if (_handler == null)
            {
                _handler = new Handler();
            }

            try
            {
                _handler?.PostDelayed(() =>
                {
                    var messageWithoutDots = _busyChatMessage.Message.TrimEnd('.');
                    var dotCount = _busyChatMessage.Message.Length - messageWithoutDots.Length;
                    //NOTE: The purpose of Intern is that the objects are the same instead of being equal...
                    //      ...i.e. reference instead of value.
                    //https://docs.microsoft.com/en-us/dotnet/api/system.string.intern?redirectedfrom=MSDN&view=net-6.0#System_String_Intern_System_String_
                    bool resetToOneDot = (dotCount == 3);
                    if (resetToOneDot)
                        _busyChatMessage.Message = messageWithoutDots + string.Intern(".");
                    else
                        _busyChatMessage.Message += string.Intern(".");
                    _mathChatAdapter.UpdateBusyMessage(_busyChatMessage.Message);
                    // The new interval is chosen from the count before the dot was added, so only
                    // the step that reaches three dots waits 600 ms.
                    StartBusyAnnimation((dotCount == 2) ? _lastDotInterval : _normalInterval);
                },
                interval);
            }
            catch (ObjectDisposedException ex)
            {
                // Logs the failure and retries once with a fresh Handler at the same interval.
                Analytics.OnException("StartBusyAnnimation: _handler.PostDelayed", ex);
                _handler = null;
                StartBusyAnnimation(interval);
            }
        }

        /// <summary>
        /// Returns the tree of the message at an adapter position. It returns null when the
        /// position is out of range or the message holds only text.
        /// </summary>
        public IMathTreeElement GetMathTree(int position)
        {
            var messages = _mathChatAdapter.Messages.ToArray();
            if (messages.Length > position && position >= 0)
            {
                var message = messages[position];
                return message.MathTree;
            }
            return null;
        }
    }
}
