using System;
using System.Collections.Generic;
using System.Linq;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.HellperClasses;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.SortMark.Config
{
	/// <summary>
	/// Parameters collection
	/// </summary>
	[System.Serializable]
	public class SMParameters : List<SMParameter>
	{
		/// <summary>
		/// Do nothing constructor
		/// </summary>
		public SMParameters()
		{
		}

		/// <summary>
		/// Create SMParameters from list returned by SelectParameterForm
		/// </summary>
		/// <param name="items">Items returned by SelectParameterForm</param>
		public SMParameters(MyListBoxItems items) : this()
		{
			
			// Items whose key is not an SMParameter are added as null.
			foreach (MyListBoxItem myListBoxItem in items) {
				this.Add(myListBoxItem.Key as SMParameter);
			}
		}

		/// <summary>
		/// Return item with ID matching given ID or null
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public SMParameter GetItem(SMParameterId ID )
		{
			foreach (SMParameter param in this) {
				// Matching is by ID value rather than by reference.
				if (param.ID().Value == ID.Value) {
					return param;
				}
			}
			return null;
		}

		/// <summary>
		/// Only searches for the ID; the list is never changed and the value is not stored.
		/// </summary>
		public void SetItem(SMParameterId ID, SMParameter value)
		{
			bool found = false;
			
			foreach (var parameter in this) {
				if (parameter.ID().Value == ID.Value) {
					found = true;
				}
			}
		}
		
		/// <summary>
		/// Create MyListBoxItems collection from current parameters collection
		/// </summary>
		/// <returns></returns>
		public MyListBoxItems ToMyListBoxItems()
		{
			var myListBoxItems = new MyListBoxItems();
			foreach (var smParameter in this) {
				myListBoxItems.Add(smParameter.ToListBoxItem());
			}
			return myListBoxItems;
		}
		
		/// <summary>
		/// Add given param to list of params if there is no param with the same internal name
		/// </summary>
		/// <param name="param"></param>
		public void AddIfNotContains(SMParameter param)
		{
			// Contains uses SMParameter equality, which by the summary compares internal names.
			if (! this.Contains(param)) {
				this.Add(param);
			}
		}

		/// <summary>
		/// Add array of params to list of params in case if existing params collection doesn't have param with same name
		/// </summary>
		/// <param name="params"></param>
		public void AddRangeIfNotContains(SMParameters @params)
		{
			foreach (SMParameter smParameter in @params) {
				if (! this.Contains(smParameter)) {
					this.Add(smParameter);
				}
			}
		}

		/// <summary>
		/// Iterate through params, replace objects with objects provided by availableParams in case if availableParams has object with same name, remove the rest
		/// </summary>
		/// <param name="availableParams"></param>
		public void FixAndRemoveNonAvailable(SMParameters availableParams)
		{
			SMParameters missingParameters = new SMParameters();
			// Matched entries are replaced by the instances from availableParams, so later
			// reference comparisons against those instances succeed; removal is deferred so
			// indexes stay valid while looping.
			for (int i = 0; i <= this.Count - 1; i++) {
				SMParameter smParameter = this[i];
				if (!availableParams.Contains(smParameter)) {
					missingParameters.Add(smParameter);
				} else {
					// Assumes an item found by Contains can also be found by ID; otherwise null is
					// stored.
					this[i] = availableParams.GetItem(smParameter.ID());
				}
			}
			foreach (SMParameter missingParam in missingParameters) {
				this.Remove(missingParam);
			}
		}

		/// <summary>
		/// Remove params that doesn't exists - check SMParameter.Exists for more details
		/// </summary>
		public void RemoveNotExisting()
		{
			SMParameters notExisting = new SMParameters();
			// Collected first because removing while enumerating the list would throw.
			foreach (SMParameter existingParam in this) {
				if (!existingParam.Exists) {
					notExisting.Add(existingParam);
				}
			}
			foreach (SMParameter paramNotToKeep in notExisting) {
				this.Remove(paramNotToKeep);
			}
		}
	}
}
