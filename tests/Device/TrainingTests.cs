/*
 * Trains against the in-test server. Each test registers a user there, signs in through the app's
 * login-required popup and then types answers on the keyboard. Problem reads the current problem
 * off the screen, Answer computes its value, and Type turns a value or text into key presses
 * ending with Enter. The checker's messages come in several wordings, so some asserts accept any
 * of them.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace MathPad.Tests.Device
{
    /// <summary>
    /// Job 12, training: a user registered on the server signs in from the login-required popup and trains.
    /// </summary>
    [Collection("Device")]
    public class TrainingTests
    {
        /// <summary>
        /// Only the start of the success message is fixed, so asserts match on this prefix.
        /// </summary>
        private const string Correct = "\"Correct! ";

        private readonly PhoneFixture _phones;

        public TrainingTests(PhoneFixture phones)
        {
            _phones = phones;
        }

        [Fact]
        public void Training_SignedOutLogsInFromThePopupThenSolvesAProblem()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                var training = OpenSignedIn(phone);
                Assert.StartsWith("activity: MainActivity \"Arithmetic\"", training);
                Assert.Contains("difficulty_level_text \"Medium level\"", training);
                Assert.Contains("ratingText \"0\"", training);
                Assert.Contains("messageText \"Here is a new problem:\"\n    MathEditorLayout\n      MathEditorView drew: " + Problem(training) + "\n", training);

                var solved = Type(phone, Answer(Problem(training)));
                Assert.Contains(Correct, solved);
                // Each solved problem adds 10 to the rating, here from 0 to 10.
                Assert.Contains("ratingText \"10\"", solved);
            }
        }

        [Fact]
        public void Check_EachAnswerOfServerAndAppGetsItsMessage()
        {
            using (var phone = _phones.Start(_phones.NewDataDirectory()))
            {
                var problem = Problem(OpenSignedIn(phone));
                var parts = problem.Split(' ');
                Assert.Contains("\"Your answer is the same as the problem.\"", Type(phone, problem));
                // Answer returns an int, so + 1 is arithmetic: the answer plus one, a wrong number
                // rather than text.
                Assert.Matches("\"(That is not correct. Please try again.|Not correct, but you can always try again.)\"", Type(phone, Answer(problem) + 1));
                // Adding + 0 leaves the value as it is, which the checker reports as a step that
                // changes nothing.
                Assert.Contains("\"This step changes nothing. Try another one.\"", Type(phone, problem + " + 0"));
                // Keeps a and its sign and replaces b · c by the product; for "4 + 3 · 5" the step
                // is "4 + 15".
                var step = parts[0] + " " + parts[1] + " " + int.Parse(parts[2]) * int.Parse(parts[4]);
                var kept = Type(phone, step);
                Assert.Matches("\"(Good step! Keep solving.|Well done! Go on.|Right! What comes next\\?)\"", kept);
                // An accepted step is shown after the problem, joined by an equals sign.
                Assert.Contains("problem_to_solve_layout MathEditorLayout\n    MathEditorView drew: " + problem + " = " + step + "\n", kept);
                // Typing the same step a second time is reported as a repeat.
                Assert.Contains("\"You have already written this step.\"", Type(phone, step));
                // Here + joins text, for example "19 + 0": right in value but not the shortest
                // step.
                Assert.Matches("\"(The step is right, but there is a better way. Keep solving.|That works, though it is not the shortest way. Keep solving.|Fine, but there is a simpler step. Keep going.)\"",
                    Type(phone, Answer(problem) + " + 0"));

                // Help on the last step gives the answer and a new problem; on a new problem, the next step.
                var answer = phone.Send("key 200000");
                Assert.Contains("messageText \"The answer is:\"", answer);
                var hint = phone.Send("key 200000");
                Assert.Contains("messageText \"Next step:\"", hint);
                // Problem(answer) reads the new problem shown together with the answer; the hint
                // row starts with it.
                Assert.Contains("MathEditorView drew: " + Problem(answer) + " = ", hint);

                var topics = phone.Send("tap main_change_topic_button");
                // Two topics are listed; row 1 is Linear equations.
                Assert.Contains("listView1 list, 2 rows\n      topicName \"Arithmetic\"\n      topicName \"Linear equations\"\n", topics);
                var linear = phone.Send("item listView1 1");
                Assert.StartsWith("activity: MainActivity \"Linear equations\"", linear);
                Assert.Matches("problem_to_solve_layout MathEditorLayout\n    MathEditorView drew: .*x.* = ", linear);
            }
        }

        [Fact]
        public void Rating_ThirdSolvedShowsNewStarFifthSuggestsNextTopicKeptForNextStart()
        {
            var data = _phones.NewDataDirectory();
            using (var phone = _phones.Start(data))
            {
                var screen = OpenSignedIn(phone);
                for (int i = 1; i <= 5; i++)
                {
                    screen = Type(phone, Answer(Problem(screen)));
                    Assert.Contains(Correct, screen);
                    // The star message appears on the third solved problem and on no other.
                    Assert.Equal(i == 3, screen.Contains("\"You have earned a new star!\""));
                    if (i == 3)
                    {
                        // Three solved problems give rating 30 and one small star at medium level.
                        Assert.Contains("difficulty_level_text \"Medium level\"\n  ImageView smallStar\n  ratingText \"30\"", screen);
                        // Closing the star popup returns to training for the next problem.
                        screen = phone.Send("dialog positive");
                    }
                }
                Assert.Contains("\"You are doing well. Try the next topic!\"", screen);
                // Accepting the suggestion switches training to Linear equations.
                var next = phone.Send("dialog positive");
                Assert.StartsWith("activity: MainActivity \"Linear equations\"", next);
                Assert.Contains("messageText \"New topic \"Linear equations\"\"", next);
            }
            // The next start signs in again and opens training on the last used topic.
            using (var phone = _phones.Start(data))
            {
                Assert.StartsWith("activity: MainActivity \"Linear equations\"", phone.Send("screen"));
            }
        }

        /// <summary>
        /// Registers a user on the server, opens training signed out, and logs in from the login-required popup.
        /// </summary>
        private string OpenSignedIn(global::Device.Phone phone)
        {
            // Registers a new user with the password "secret" on the server; the app then logs in
            // with the same name and password.
            _phones.Server.SignedIn(out string userName);
            // Leaves the splash, and the next line dismisses the welcome popup.
            phone.Send("screen");
            phone.Send("dialog positive");
            // Opening training from the menu while signed out asks the user to log in first.
            Assert.Contains("\"Please log in to use training.\"", phone.Send("menu nav_training"));
            Assert.StartsWith("activity: LoginActivity", phone.Send("dialog positive"));
            phone.Send("type textView1 " + userName);
            phone.Send("type tvPassword secret");
            // After sign-in the app opens training, so the returned screen already shows the first
            // problem.
            return phone.Send("tap btnSignin");
        }

        private static string Problem(string screen)
        {
            // Captures the rest of the editor line that follows problem_to_solve_layout.
            return Regex.Match(screen, "problem_to_solve_layout MathEditorLayout\n    MathEditorView drew: (.*)\n").Groups[1].Value;
        }

        /// <summary>
        /// The value of a medium arithmetic problem "a + b · c" or "a − b · c".
        /// </summary>
        private static int Answer(string problem)
        {
            // For "7 − 3 · 4" the parts are 7, −, 3, · and 4; the product is 12, and since the
            // sign is not "+" the result is 7 − 12 = −5.
            var parts = problem.Split(' ');
            int product = int.Parse(parts[2]) * int.Parse(parts[4]);
            return int.Parse(parts[0]) + (parts[1] == "+" ? product : -product);
        }

        private static string Type(global::Device.Phone phone, object text)
        {
            // Spaces are dropped, and the ASCII hyphen that int.ToString writes for negative
            // numbers becomes the minus key's character.
            foreach (char c in text.ToString().Replace(" ", "").Replace("-", "−"))
            {
                // Digits map to Android codes 7 to 16; +, − and · map to 157, 156 and 155. For
                // example, −5 sends 156 and then 12.
                phone.Send("key " + (char.IsDigit(c) ? c - '0' + 7 : 157 - "+−·".IndexOf(c)));
            }
            // Enter submits the typed answer, and the screen after it is returned.
            return phone.Send("key 66");
        }
    }
}
