/*
 * Holds one chat entry: its text, an optional math tree, whether the user sent it, and its type.
 * Callbacks, solver data and plot data are attached after construction.
 */
using Mathematics.MathEditor.Core;
using System;
using DaldeNex.ServiceContract;

namespace DaldeNex.MathPad.Droid
{
	public class ChatMessage
	{
		#region Properties

		public string Message { get; set; }

		public string BottomMessage { get; set; }

		public IMathTreeElement MathTree { get; private set; }

		public bool IsMine { get; private set; }

		public ChatMessageTypes MessageType { get; private set; }

		public Action ActionHandler { get; set; }

		public Action RateActionHandler { get; set; }

		public Action RateAppActionHandler { get; set; }

		public SolverResultDto SolverResult { get; set; }

		public SolverParametersDto SolverParams { get; set; }

		public PlotData PlotData { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Only these four values are set here. BottomMessage, the three actions, SolverResult,
		/// SolverParams and PlotData stay null until a caller assigns them.
		/// </summary>
		public ChatMessage(
			string message,
			IMathTreeElement mathTree, 
			bool isMine, 
			ChatMessageTypes type)
		{
			Message = message;
			MathTree = mathTree;
			IsMine = isMine;
			MessageType = type;
		}
		#endregion
	}
}
