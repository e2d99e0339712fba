using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities.TrigerUpdater
{
	/// <summary>
	/// Класс обновления спецификации
	/// </summary>
	public class InterferenceCheckUpdater : IUpdater
	{
		/// <summary>
		/// Static, so this flag is shared by every instance of the updater.
		/// </summary>
		public static bool m_updateActive = false;

		#region Class Member Variables
		private AddInId addinID = null;
		private UpdaterId updaterID = null;
		private UIDocument _uidoc = null;
		public Document _document = null;
		public ICollection<ElementId> elementIds = null;
		public EventHandler callbackRefresh = null;
		#endregion

		#region Constructor
		public InterferenceCheckUpdater(AddInId id)
		{
			addinID = id;
			// The updater id is this fixed GUID combined with the add-in id. Registering,
			// unregistering and triggers all find the updater through it, so it must stay the
			// same.
			updaterID = new UpdaterId(addinID, new Guid("2b47e3e5-b4d5-4cf8-bd9d-572ec1c4e80f"));
		}
		#endregion

		#region IUpdater Members
		public string GetAdditionalInformation()
		{
			return "Automatically call interference check update";
		}

		public ChangePriority GetChangePriority()
		{
			return ChangePriority.MEPFixtures;
		}

		public UpdaterId GetUpdaterId()
		{
			return updaterID;
		}

		public string GetUpdaterName()
		{
			return "Interference Check Updater";
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Wrapper call to register an instance of the updater with Reit main application.
		/// </summary>
		/// <param name="addInId">Addin id of the Revit ExternalApplication, in which scope the updater is created.</param>
		public static void RegisterUpdater(AddInId addInId)
		{
			// A throwaway instance is enough here, because the registry matches updaters by id
			// alone.
			IUpdater updater = new InterferenceCheckUpdater(addInId);

			if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId())) {
				// Register the Updater with Revit
				UpdaterRegistry.RegisterUpdater(updater, true);
			}
		}

		/// <summary>
		/// Wrapper call to register the update against DocumentChanged events so that it will be called when changes happen, 
		///		and responds to changes in all objects referred to e.g., windows, doors in this example that are in the collection
		/// </summary>
		/// <param name="updater">Instance of the updater that invokes when model changes occur.</param>
		public void RegisterUpdater(IUpdater updater)
		{
			// Triggers are added only when this call performs the registration. If the updater is
			// already registered, the current _document and elementIds get no triggers.
			if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId())) {
				// Register the Updater with Revit
				UpdaterRegistry.RegisterUpdater(updater, true);
				// _document and elementIds must be set before this call, because both triggers use
				// them.
				UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, Element.GetChangeTypeGeometry());
				// One trigger watches geometry changes; this second one watches deletion or
				// addition within the same element set.
				UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, elementIds, ChangeType.ConcatenateChangeTypes(Element.GetChangeTypeElementDeletion(), Element.GetChangeTypeElementAddition()));
			}
		}

		/// <summary>
		/// Wrapper call to UNregister the instance of the updater
		/// </summary>
		/// <param name="addInId">The Revit assigned instance of the AddIn referring to the updater.</param>
		public static void UnregisterUpdater(AddInId addInId)
		{
			// A new instance has the same id, so it unregisters the updater that was registered
			// earlier.
			IUpdater updater = new InterferenceCheckUpdater(addInId);

			if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId())) {
				// Removes triggers at the same time as updater is removed from the UpdaterRegistry.
				UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
			}
		}
		#endregion

		/// <summary>
		/// The execute call is invoked by the main Revit application due to changes applicable to trigger registered on the document for the updater.
		/// </summary>
		/// <param name="data">Contains information about the document changes and the update context.</param>
		public void Execute(UpdaterData data)
		{
			try {
				// All exceptions are swallowed, including the one raised when callbackRefresh is
				// null, so a refresh failure never reaches the model change that triggered it.
				callbackRefresh.Invoke(data, null);
			} catch {}
		}
	}
}
