/*
 * Drives the training screen of an Android activity: it loads the user's last topic, fetches a
 * problem for that topic and level, and shows it in a read-only editor above an input editor.
 * Activate reads the topic list and configuration on a worker thread, then
 * SetCurrentMathProblemTypeConfig starts the problem and rating loads. CheckSolution and
 * HelpToSolve send the problem and the user's steps to the service, and report the outcome through
 * the chatbot. Accepted steps are kept in _currentUserSolutionSteps and drawn as a "problem,
 * operator, latest step" row. Every service call runs off the UI thread, and the input editor
 * stays read-only while it is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.IO;
using Android.Gms.Ads;
using DaldeNex.ServiceContract;
using DaldeNex.WebApi.Client;
using Mathematics.MathEditor.Core;


namespace DaldeNex.MathPad.Droid.UiBuilders
{
    /// <summary>
    /// Owns the views it finds in the activity and keeps the current topic, problem, rating and
    /// solution steps between calls. Most methods expect Activate to have filled
    /// _availableMathProblemTypes and _currentMathProblemTypeConfig first.
    /// </summary>
    class TrainingUiBuilder : UiBuilder
    {
        private readonly EduApi _eduApi;
        private readonly Activity _context;
        private readonly Chatbot _chatbot;
        private readonly IMathTreeValidator _mathTreeValidator;
        private readonly MathEditorLayout _inputMathEditor;
        private readonly MathEditorLayout _problemMathEditor;
        private readonly ViewGroup _mainTopProblemLayout;
        private readonly ViewGroup _starsLayout;
        private readonly TextView _ratingTextView;
        private readonly TextView _difficultyLevelTextView;
        private readonly ImageButton _changeTopicButton;        
        private readonly ImageButton _shareButton;
        private readonly AdView _adView;

        /// <summary>
        /// Filled once, on the first GetMathProblemConfig call, and reused after that for every
        /// topic lookup and for the topic list popup.
        /// </summary>
        DaldeNex.ServiceContract.MathProblemTypeDto[] _availableMathProblemTypes;        
        DaldeNex.ServiceContract.MathProblemTypeConfigDto _currentMathProblemTypeConfig;
        DaldeNex.ServiceContract.MathProblemDto _currentMathProblem;
        /// <summary>
        /// Last rating fetched by RefreshRating. It is kept so that the next refresh can tell
        /// whether the star count went up for the same topic.
        /// </summary>
        DaldeNex.ServiceContract.RatingDto _currentRating;

        /// <summary>
        /// Unchanged copy of the current problem. The tree shown in _problemMathEditor gets
        /// replaced by solution rows, so this copy is what later checks and step rows are built
        /// from.
        /// </summary>
        IMathTreeElement _currentProblemMathTree;        
        /// <summary>
        /// Copies of the steps accepted for the current problem, oldest first. The list is cleared
        /// whenever a new problem is shown.
        /// </summary>
        readonly List<IMathTreeElement> _currentUserSolutionSteps = new List<IMathTreeElement>();
        readonly MathMLParser _mathMlParser = new MathMLParser();

        public TrainingUiBuilder(Activity context, Chatbot chatbot, IMathTreeValidator mathTreeValidator)
        {
            // Only context is checked for null. A null chatbot or validator fails later, at first
            // use.
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            this._context = context;
            this._chatbot = chatbot;
            this._mathTreeValidator = mathTreeValidator;
            _eduApi = Global.Api;
            _inputMathEditor = _context.FindViewById<MathEditorLayout>(Resource.Id.main_input_math_editor);
            _problemMathEditor = _context.FindViewById<MathEditorLayout>(Resource.Id.problem_to_solve_layout);
            _mainTopProblemLayout = _context.FindViewById<ViewGroup>(Resource.Id.main_top_problem_layout);
            _difficultyLevelTextView = _context.FindViewById<TextView>(Resource.Id.difficulty_level_text);
            _starsLayout = _context.FindViewById<ViewGroup>(Resource.Id.stars_layout);
            _ratingTextView = _context.FindViewById<TextView>(Resource.Id.ratingText);
            _adView = _context.FindViewById<AdView>(Resource.Id.main_ad_view);
            _changeTopicButton = _context.FindViewById<ImageButton>(Resource.Id.main_change_topic_button);
            // Only the change-topic button is wired here. The share button is found but gets no
            // handler in this class.
            _changeTopicButton.Click += _changeTopicButton_Click;          
            _shareButton = _context.FindViewById<ImageButton>(Resource.Id.main_share_button);
        }

        private void _changeTopicButton_Click(object sender, EventArgs e)
        {
            ShowTopicSelectionPopup();
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await. Errors are caught below
        /// rather than passed to the caller.
        /// </summary>
        public override async void Activate()
        {
            base.Activate();
            _context.Title = _context.GetString(Resource.String.training);
            // Both editors and the ad stay hidden while the chatbot shows the busy message, and
            // only the editors are shown again on success.
            _inputMathEditor.Visibility = ViewStates.Invisible;
            _problemMathEditor.Visibility = ViewStates.Invisible;
            _adView.Visibility = ViewStates.Gone;
            _chatbot.ClearChat();
            _chatbot.ShowBusyMessage(_context.GetString(Resource.String.chatbot_getting_problems));
            
            try
            {
                DaldeNex.ServiceContract.MathProblemTypeConfigDto config = await GetMathProblemConfig();
                // The worker call can take a while. If the activity is closing, or the builder was
                // deactivated in the meantime, the result is dropped rather than applied to views
                // that are no longer in use.
                if (_context.IsFinishing)
                {
                    return;
                }
                if (!Activated)
                {
                    return;
                }

                // force is true so the first problem loads even if a topic is already set from an
                // earlier activation.
                SetCurrentMathProblemTypeConfig(config, true);

                _inputMathEditor.MathEditorView.Watermark = _context.GetString(Resource.String.training_input_watermark);

                _changeTopicButton.Visibility = ViewStates.Visible;
                _shareButton.Visibility = ViewStates.Gone;
                _mainTopProblemLayout.Visibility = ViewStates.Visible;
                _inputMathEditor.Visibility = ViewStates.Visible;
                _inputMathEditor.RequestFocus();
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to initialize the training mode.", ex);
                // A failure after deactivation is still logged, but it is not shown in the chat.
                if (!Activated)
                {
                    return;
                }
                _chatbot.OnError(ex);
                
            }
        }

        /// <summary>
        /// Runs the blocking service calls on a worker thread. It returns a new DTO holding only
        /// Type and Level, so later changes to the service's object do not reach the current
        /// configuration.
        /// </summary>
        async Task<DaldeNex.ServiceContract.MathProblemTypeConfigDto> GetMathProblemConfig()
        {
            DaldeNex.ServiceContract.MathProblemTypeConfigDto config = await Task.Run(() =>
            {
                if (this._availableMathProblemTypes == null)
                {
                    this._availableMathProblemTypes = this._eduApi.GetMathProblemTypes().ToArray();
                }
                DaldeNex.ServiceContract.MathProblemTypeConfigDto c =
                    this._eduApi.GetLastUsedMathProblemType();

                if (c == null)
                {
                    // With no last-used topic, the first listed topic at Basic level is used. An
                    // empty topic list makes First throw, which Activate catches and reports.
                    c = new DaldeNex.ServiceContract.MathProblemTypeConfigDto{
                            Type = this._availableMathProblemTypes.First().Type,
                            Level = Mathematics.Knowledges.DifficultyLevelsDto.Basic,
                        };
                }

                return new DaldeNex.ServiceContract.MathProblemTypeConfigDto
                {
                    Type = c.Type,
                    Level = c.Level
                };
            });
            return config;
        }

        /// <summary>
        /// Without force, choosing the topic already shown does nothing. The type is compared
        /// ignoring case, so a change of Level alone is dropped. Activate passes force so the first
        /// problem always loads, and so does the go-forward popup, whose suggestion may keep the
        /// topic and change the level.
        /// </summary>
        void SetCurrentMathProblemTypeConfig(DaldeNex.ServiceContract.MathProblemTypeConfigDto config, bool force)
        {
            if (!force && this._currentMathProblemTypeConfig != null &&
                     string.Equals(this._currentMathProblemTypeConfig.Type, config.Type, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            // The lookup ignores case with the invariant culture. A type that is missing from the
            // list makes First throw an InvalidOperationException.
            DaldeNex.ServiceContract.MathProblemTypeDto problemType = this._availableMathProblemTypes.First(e => string.Equals(config.Type, e.Type, StringComparison.InvariantCultureIgnoreCase));
            this._currentMathProblemTypeConfig = config;
            this._context.Title = problemType.Name;
            this._difficultyLevelTextView.Text = GetDifficultyLevelText(this._currentMathProblemTypeConfig.Level);
            // The next problem and the rating load in the background.
            GetNextProblemToSolve();
            // Both calls are async void, so they return at their first await. Their results arrive
            // later and may come back in either order.
            RefreshRating();
        }
        
        /// <summary>
        /// Easy, Basic and Hard map to the easiest, medium and hardest resource strings, each
        /// followed by the lowercased level string. Any other value falls back to its lowercased
        /// enum name.
        /// </summary>
        String GetDifficultyLevelText(Mathematics.Knowledges.DifficultyLevelsDto level)
        {
            if ( level == Mathematics.Knowledges.DifficultyLevelsDto.Easy ) 
            {
                return _context.GetString(Resource.String.easiest) + " " + _context.GetString(Resource.String.level).ToLower();
            }
            if (level == Mathematics.Knowledges.DifficultyLevelsDto.Basic)
            {
                return _context.GetString(Resource.String.medium) + " " + _context.GetString(Resource.String.level).ToLower();
            }
            if (level == Mathematics.Knowledges.DifficultyLevelsDto.Hard)
            {
                return _context.GetString(Resource.String.hardest) + " " + _context.GetString(Resource.String.level).ToLower();
            }

            return Convert.ToString(level).ToLower();
        }

        private async void GetNextProblemToSolve()
        {
            // Locks the input editor until the problem arrives or the request fails.
            this.SartAnimation();
            try
            {
                var problem = await Task.Factory.StartNew( () =>
                    {
                        // The configuration is read once inside the worker, and that same object
                        // is returned with the problem. The topic used for the chatbot therefore
                        // matches the problem, even if the field changes while the request runs.
                        DaldeNex.ServiceContract.MathProblemTypeConfigDto c = this._currentMathProblemTypeConfig;
                        return c == null ? null : new { Problem= this._eduApi.GetMathProblemToSolve(c), Type= c};
                    });

                this.StopAnimation();

                if (problem != null)
                {
                    if (_mainTopProblemLayout.Visibility != ViewStates.Visible)
                    {
                        _mainTopProblemLayout.Visibility = ViewStates.Visible;
                    }
                    // The parsed tree is used three times: the stored copy stays untouched, a
                    // second copy goes to the chatbot, and the original goes to the display.
                    // Because of this, later edits to one cannot change the others.
                    IMathTreeElement problemTree = new MathMLParser().Parse(problem.Problem.MathMl);
                    _currentProblemMathTree = problemTree.Copy();
                    _currentMathProblem = problem.Problem;

                    IMathTreeElement chatbotTree = problemTree.Copy();
                    _problemMathEditor.MathEditorView.MathTree = problemTree;
                    if (_problemMathEditor.Visibility != ViewStates.Visible)
                    {
                        _problemMathEditor.Visibility = ViewStates.Visible;
                    }
                    // An empty Leaf clears the input editor for the new problem.
                    _inputMathEditor.MathEditorView.MathTree = new Leaf();
                    _chatbot.OnNewProblem(chatbotTree, this._availableMathProblemTypes.First(e=> string.Equals(e.Type, problem.Type.Type, StringComparison.InvariantCultureIgnoreCase)));
                    // The steps are cleared only after a problem arrives, so a failed load keeps
                    // the previous problem's steps.
                    _currentUserSolutionSteps.Clear();

                }
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to get next problem to solve.", ex);
                this.StopAnimation();
                _chatbot.OnError(ex);
            }
        }
        
        async void RefreshRating()
        {
            // A snapshot of the configuration, so that a topic change during the await does not
            // affect which topic this refresh reads.
            DaldeNex.ServiceContract.MathProblemTypeConfigDto c = this._currentMathProblemTypeConfig;
            if (c == null)
            {
                this._ratingTextView.Text = null;
                return;
            }
            
            try
            {
                // The blocking service call runs on a worker thread; the views are updated back on
                // the caller's thread.
                DaldeNex.ServiceContract.RatingDto rating = await Task.Run(() => this._eduApi.GetRating(c.Type));
                if (rating != null)
                {
                    this._ratingTextView.Text = Convert.ToString(rating.Rating);
                    // The stars are rebuilt from scratch, one smallStar image per star. For
                    // example, Stars = 3 gives three images, and Stars <= 0 leaves the layout
                    // empty.
                    _starsLayout.RemoveAllViews();
                    if (rating.Stars > 0)
                    {
                        for (int i = 0; i < rating.Stars; i++)
                        {
                            ImageView iv = new ImageView(this._context);
                            iv.SetImageResource(Resource.Drawable.smallStar);
                            _starsLayout.AddView(iv);
                        }

                    }
                    // The popup shows only when the previous rating was for the same topic,
                    // compared ignoring case, and has fewer stars. For example, going from 2 to 3
                    // stars on one topic shows it, but a first rating or a topic switch does not.
                    if (this._currentRating != null)
                    {
                        if (string.Equals(_currentRating.ProblemType, rating.ProblemType, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (this._currentRating.Stars < rating.Stars)
                            {
                                ShowNewStarPopup();
                            }
                        }
                    }
                }
                else
                {
                    this._ratingTextView.Text = null;
                    _starsLayout.RemoveAllViews();

                }
                // This is stored even when it is null, so a missing rating resets the comparison
                // for the next refresh.
                this._currentRating = rating;
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to refresh user rating.", ex);
                this._ratingTextView.Text = null;
            }
        }
        
        /// <summary>
        /// The operator placed between problem and answer is Equality by default, and Impication
        /// for topics whose SolutionFormat is Equivalence.
        /// </summary>
        Mathematics.MathEditor.Core.OperationTypes GetOperationType(out DaldeNex.ServiceContract.MathProblemTypeDto currentMathProblemType)
        {
            Mathematics.MathEditor.Core.OperationTypes operationType = Mathematics.MathEditor.Core.OperationTypes.Equality;

            // Unlike the other lookups, this match is exact and case-sensitive. A topic that is
            // not found makes First throw.
            currentMathProblemType = _availableMathProblemTypes.First(e => string.Equals(e.Type, _currentMathProblemTypeConfig.Type));
            if (currentMathProblemType.SolutionFormat == DaldeNex.ServiceContract.SolutionFormats.Equivalence)
            {
                operationType = Mathematics.MathEditor.Core.OperationTypes.Impication;
            }

            return operationType;
        }
        void AppendUserSolutionStep(IMathTreeElement mathTree)
        {
            DaldeNex.ServiceContract.MathProblemTypeDto currentType;
            Mathematics.MathEditor.Core.OperationTypes operationType = GetOperationType(out currentType);

            // With no steps yet, the displayed tree is still the plain problem set by
            // GetNextProblemToSolve, so it is used directly. After that the display holds a row,
            // so a fresh copy of the stored problem is used instead.
            IMathTreeElement problemTree = _problemMathEditor.MathEditorView.MathTree;
            if (this._currentUserSolutionSteps.Count > 0)
            {
                problemTree = this._currentProblemMathTree.Copy();
            }
            Row row = new Row();
            row.Elements.Add(problemTree);
            Operation operation = new Operation(operationType);
            row.Elements.Add(operation);

            // From the second step on, the row reads "problem, op, ..., op, latest step", so only
            // the newest step is shown.
            if (this._currentUserSolutionSteps.Count > 0)
            {
                row.Elements.Add(new Leaf("..."));
                row.Elements.Add(new Operation(operationType));
            }
            // A copy goes into the history, because the original tree becomes part of the
            // displayed row.
            this._currentUserSolutionSteps.Add(mathTree.Copy());
            row.Elements.Add(mathTree);
            this._problemMathEditor.MathEditorView.MathTree = row;
        }

        public async void HelpToSolve()
        {
            try
            {
                string problemMathMl = null;
                // Help starts from the latest accepted step, or from the problem if there is none.
                // If neither exists, it returns before locking the editor.
                if (this._currentUserSolutionSteps.Any())
                {
                    problemMathMl = this._currentUserSolutionSteps.Last().SaveMathMl(false);
                }
                else if (this._currentProblemMathTree != null)
                {
                    problemMathMl = this._currentProblemMathTree.SaveMathMl(false);
                }

                if (string.IsNullOrEmpty(problemMathMl))
                {
                    return;
                }
                this.SartAnimation();

                // _currentMathProblem is set together with _currentProblemMathTree in
                // GetNextProblemToSolve, so a problem is present on this path.
                MathHelpDto help = await Task.Factory.StartNew(() => this._eduApi.GetMathHelp(problemMathMl, _currentMathProblem.ProblemId));
                if (help != null)
                {
                    // A reply with empty MathMl changes nothing, apart from unlocking the editor
                    // below.
                    if (!string.IsNullOrEmpty(help.MathMl))
                    {
                        this.RefreshRating();
                        _chatbot.OnMathHelp(help);
                        // An answer ends this problem and loads the next one. Otherwise the hint
                        // is added as the next step in the solution row.
                        if (help.IsAnswer)
                        {
                            GetNextProblemToSolve();
                        }
                        else
                        {
                            this.AppendUserSolutionStep(this._mathMlParser.Parse(help.MathMl));
                        }
                    }
                }
                this.StopAnimation();
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to get solution help.", ex);
                this.StopAnimation();
                this._chatbot.OnError(ex);
            }
        }

        public async void CheckSolution()
        {
            try
            {
                IMathTreeElement userMathTree = _inputMathEditor.MathEditorView.MathTree;
                // When the validator rejects the input, the method returns quietly, and the input
                // stays in the editor.
                if ( !_mathTreeValidator.ValidateMathTree(userMathTree))
                {
                    return;
                }

                DaldeNex.ServiceContract.MathProblemTypeDto currentType;
                Mathematics.MathEditor.Core.OperationTypes operationType = GetOperationType(out currentType);
                // The server checks the whole statement "problem, op, user input", built from
                // copies so that the stored problem and the input tree are left as they are.
                IMathTreeElement mathTree = MathTreeTools.AddElement(this._currentProblemMathTree.Copy(), new Operation(operationType), userMathTree.Copy());

                _chatbot.OnUserMathTreeSubmit(userMathTree.Copy(), false);
                // The input is cleared before any check result arrives, because it has already
                // been passed to the chatbot.
                _inputMathEditor.MathEditorView.MathTree = new Leaf();
                
                string problemMathMl = this._currentProblemMathTree.SaveMathMl(false);
                string userSolutionMathMl = userMathTree.SaveMathMl(false);
                // The next two checks are made locally, without a server call. Both compare saved
                // MathML ignoring case: one catches input that just repeats the problem, the other
                // catches a step already accepted.
                if (string.Equals(problemMathMl, userSolutionMathMl, StringComparison.InvariantCultureIgnoreCase))
                {
                    _chatbot.OnUserSolutionEqualsProblem();
                }
                else if( this._currentUserSolutionSteps.Any(e => string.Equals(e.SaveMathMl(false), userSolutionMathMl, StringComparison.InvariantCultureIgnoreCase)) )
                {
                    _chatbot.OnUserSolutionRepeat();
                }
                else
                {
                    this.SartAnimation();
                    DaldeNex.ServiceContract.CheckerResultDto result = await Task.Factory.StartNew(() => this._eduApi.CheckSolution(MathTree.SaveMathMl(mathTree), _currentMathProblem.ProblemId));

                    // If the activity is closing, the result is dropped.
                    if (_context.IsFinishing)
                    {
                        return;
                    }
                    if (result != null)
                    {
                        this.RefreshRating();
                        if (result.Correct)
                        {
                            _chatbot.OnSolvedByUser();
                            
                        }
                        else if (result.KeepSolving)
                        {
                            // Only KeepSolving results add the input as a step. Correct, useless
                            // and incorrect results leave the solution row unchanged.
                            this.AppendUserSolutionStep(userMathTree);
                            _chatbot.OnKeepSolving(result.MatchesRecommendedSolution);
                        }
                        else if (result.UselessSolution)
                        {
                            _chatbot.OnUselessSolution();
                        }
                        else
                        {
                            _chatbot.OnIncorrectSolution();
                        }

                        this.StopAnimation();
                        // A suggested topic or level takes priority over moving on. In that case
                        // the next problem loads only when the user confirms the popup, since its
                        // button calls SetCurrentMathProblemTypeConfig, which fetches one.
                        if (result.SuggestedMathProblemTypeConfig != null)
                        {
                            this.ShowGoForwardPopup(result.SuggestedMathProblemTypeConfig);
                        }
                        else if( result.Correct )
                        {
                            GetNextProblemToSolve();
                        }

                    }
                    else
                    {
                        // A null result is reported to the chatbot as a general error.
                        _chatbot.OnError(new Exception());
                        this.StopAnimation();
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to check user solution.", ex);
                this.StopAnimation();
                _chatbot.OnError(ex);
            }
        }
        
        void ShowGoForwardPopup(DaldeNex.ServiceContract.MathProblemTypeConfigDto config)
        {
            try
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(_context);
                builder.SetView(this._context.LayoutInflater.Inflate(Resource.Layout.go_forward_dialog, null));
                // The dialog cannot be cancelled, so the suggestion is applied only through the OK
                // button. force is true so that a change of level on the same topic is not
                // dropped.
                builder.SetCancelable(false).SetPositiveButton(Resource.String.ok_1, (o, e) => this.SetCurrentMathProblemTypeConfig(config, true));
                if (this._context.IsFinishing)
                {
                    return;
                }
                builder.Create().Show();
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to show Go Forward popup in TrainingUiBuilder.", ex);
                // The exception is logged and then rethrown. When this runs from CheckSolution,
                // that method's catch logs it again and reports it to the chatbot.
                throw;
            }
        }

        void ShowNewStarPopup()
        {
            try
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(_context);
                builder.SetView(this._context.LayoutInflater.Inflate(Resource.Layout.new_star_dialog, null));
                // The button only closes the dialog.
                builder.SetCancelable(false).SetPositiveButton(Resource.String.great, (o, e) => { });
                builder.Create().Show();
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to show New Star popup in TrainingUiBuilder.", ex);
                throw;
            }
        }

        void ShowTopicSelectionPopup()
        {
            try
            {             
                AlertDialog.Builder builder = new AlertDialog.Builder(_context);
                View view = this._context.LayoutInflater.Inflate(Resource.Layout.topic_list_dialog, null);
                builder.SetView(view);
                // Unlike the other two popups, this one can be cancelled, which leaves the topic
                // unchanged.
                builder.SetCancelable(true);
                AlertDialog alertDialog = builder.Create();

                ListView listView = view.FindViewById<ListView>(Resource.Id.listView1);

                // Each topic is wrapped in a TopicListItem, and ArrayAdapter shows each item's
                // ToString result in the topicName view of the row.
                ArrayAdapter<TopicListItem> listAdapter = new ArrayAdapter<TopicListItem>(_context, Resource.Layout.topic_list_item, Resource.Id.topicName, (IList<TopicListItem>)this._availableMathProblemTypes.Select(e => new TopicListItem(e)).ToArray());
                listView.Adapter = listAdapter;

                listView.ItemClick += (sender, args) =>
                {
                    TopicListItem item = listView.GetItemAtPosition(args.Position) as TopicListItem;
                    // The dialog is dismissed before the topic changes. Choosing a topic always
                    // resets the level to Basic.
                    alertDialog.Dismiss();
                    if (item != null)
                    {
                        this.SetCurrentMathProblemTypeConfig(new DaldeNex.ServiceContract.MathProblemTypeConfigDto { Type = item.ProblemType.Type, Level = Mathematics.Knowledges.DifficultyLevelsDto.Basic}, false);
                    }
                };

                alertDialog.Show();

            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to show Topic Selection popup in TrainingUiBuilder.", ex);
                throw;
            }
        }

        /// <summary>
        /// This only makes the input editor read-only while a request is pending. StopAnimation
        /// makes it editable again.
        /// </summary>
        void SartAnimation()
        {
            this._inputMathEditor.MathEditorView.IsReadOnly = true;
        }
        void StopAnimation()
        {
            this._inputMathEditor.MathEditorView.IsReadOnly = false;
        }
    }

    /// <summary>
    /// Wraps a topic DTO in a Java object so that the Android ArrayAdapter and ListView can hold
    /// it. ToString supplies the visible topic name, and ProblemType gives the click handler its
    /// DTO back.
    /// </summary>
    class TopicListItem : Java.Lang.Object
    {

        internal readonly DaldeNex.ServiceContract.MathProblemTypeDto ProblemType;

        public TopicListItem(DaldeNex.ServiceContract.MathProblemTypeDto problemType)
        {
            this.ProblemType = problemType;
        }

        public override string ToString()
        {
            return this.ProblemType.Name;
        }
    }
}
