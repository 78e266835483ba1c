/*
 * Callbacks that take a chat message, one with a request id, plus OnSolved.
 */
namespace DaldeNex.MathPad.Droid
{
	interface IMathChatListener
	{
        void OnExpand(ChatMessage chatMessage);

        void OnTap(ChatMessage chatMessage);

        void OnTap(ChatMessage chatMessage, string requestId);

		void OnSolved();
	}
}
