/*
 * Wraps commit and rollback of a Revit SubTransaction so that neither call throws; failures are
 * written to the debug log.
 */
using Autodesk.Revit.DB;
using System;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities
{
	public class SubTransactionUtilities
	{
		public static void RollBack(SubTransaction subTransaction)
		{
			try
			{
				subTransaction.RollBack();
			}
			catch (Exception E)
			{
				DebugUtilities.WriteLine("  RollBack(SubTransaction subTransaction)  ", E);
			}
		}

		public static void Commit(SubTransaction subTransaction)
		{
			try
			{
				subTransaction.Commit();
			}
			catch (Exception E)
			{
				// A failed commit triggers a rollback before it is logged, and a failing rollback
				// is itself only logged.
				RollBack(subTransaction);
				DebugUtilities.WriteLine("  Commit(SubTransaction subTransaction)  ", E);
			}
		}
	}
}
