/*
 * Carries one script run's inputs to Runner.ScriptRunner: step tables, monitor rows, start row,
 * cancellation, UI scheduler, progress callback and monitoring choices.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using static LoadBankUI.Nodes;

namespace LoadBankUI.Scripting
{
	public class ScriptRunArguments
	{
		public CancellationToken ct;
		public DataTable StepList = null;
		public DataTable StepContents = null;
		public DataTable CxStuff = null;
		/// <summary>
		/// Zero-based row index into StepList where the run starts.
		/// </summary>
		public int StepToStartRowIndex = 0;
		public TaskScheduler UITS = null;
		public Action<object> ProgressEvent = null;
		public LoadSharingAlgorithm LSA = LoadSharingAlgorithm.Balanced;
		public bool Cx_IsDoingFieldNotes = true;
		public bool Cx_IsDoingWaveformCapture = true;
		public bool Cx_IsDoingSteadyStateSnapshot = false;
		public object Result = null;
	}
}
