/*
 * Builds a fixed catalogue of 24 element-information fields, each tagged with the names of one or
 * more of five groups, and pairs it with the user's stored choice of fields. GetFilter fills the
 * catalogue and attaches the serialization name. It then reads the stored selection through the
 * filter; when none can be read, it writes a default that picks only "Level".
 * CheckFilterSelected4Delete calls GetFilter and reports which selected field names match no
 * supplied parameter. Groups and fields are linked only by name strings, so renaming a group means
 * updating every field that lists it.
 */
using System;
using System.Collections.Generic;

using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls.DataSerializations;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Controls
{
    public class ElementInfoControler : BidBrowserControler
    {
        /// <summary>
        /// Handed to the filter as its SerializationName, so it decides where the selection is read
        /// and written; the parameterless constructor keeps this default.
        /// </summary>
        public string serializationName = "_ElementInfoData.xml";

        public ElementInfoControler()
        { }

        public ElementInfoControler(string serializationName)
        {
            // A null or empty argument leaves the default name in place, so new
            // ElementInfoControler("") behaves like the parameterless constructor.
            if (!String.IsNullOrEmpty(serializationName))
            {
                this.serializationName = serializationName;
            }
        }

        /// <summary>
        /// This method is virtual, so CheckFilterSelected4Delete on a derived controller uses that
        /// class's version instead of this catalogue.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // Both out parameters are set before the try; if an exception occurs before filter is
            // assigned, both stay null and the outer catch swallows it without rethrowing.
            filter = null;
            filterSelected = null;

            try
            {
                var res = new ElementFilter();

                res.Fields = new List<DataSerializations.Field>();
                res.Groups = new List<Group>();
                res.SerializationName = this.serializationName;

                // The local names differ from the captions they hold: MEPConsumer is
                // "Architectural", General "Structural", ProductZone "Mechanical",
                // ProductZoneDescription "Room Number" and ProductZoneCategory "Costs". Read the
                // membership lists below by these Name values.
                var MEPConsumer = new Group();
                MEPConsumer.Name = "Architectural";
                MEPConsumer.mlCode = "globalCaptionArchitectural";
                res.Groups.Add(MEPConsumer);

                var General = new Group();
                General.Name = "Structural";
                General.mlCode = "globalCaptionStructural";
                res.Groups.Add(General);

                var ProductZone = new Group();
                ProductZone.Name = "Mechanical";
                ProductZone.mlCode = "globalCaptionMechanical";
                res.Groups.Add(ProductZone);

                var ProductZoneDescription = new Group();
                ProductZoneDescription.Name = "Room Number";
                ProductZoneDescription.mlCode = "globalCaptionRoomNumber";
                res.Groups.Add(ProductZoneDescription);

                var ProductZoneCategory = new Group();
                ProductZoneCategory.Name = "Costs";
                ProductZoneCategory.mlCode = "globalCaptionCosts";
                res.Groups.Add(ProductZoneCategory);

                // Each field's GroupCollection lists the Name strings of the groups it appears
                // under; "Document", for example, is added to Architectural and Structural.
                var fx = new Field();
                fx.Name = "Document";
                fx.mlCode = "globalCaptionDocument";
                fx.GroupCollection = new List<string>();
                fx.GroupCollection.Add(MEPConsumer.Name);
                fx.GroupCollection.Add(General.Name);
                res.Fields.Add(fx);

                var fx1 = new Field();
                fx1.Name = "Level";
                fx1.mlCode = "globalCaptionLevel";
                fx1.GroupCollection = new List<string>();
                fx1.GroupCollection.Add(MEPConsumer.Name);
                fx1.GroupCollection.Add(General.Name);
                res.Fields.Add(fx1);

                var fx11a = new Field();
                fx11a.Name = "Department";
                fx11a.mlCode = "globalCaptionDepartment";
                fx11a.GroupCollection = new List<string>();
                fx11a.GroupCollection.Add(MEPConsumer.Name);
                // Department, Room Name and Room Number sit under Architectural and the "Room
                // Number" group rather than Structural. The group and the field called "Room
                // Number" are separate objects that only share a caption.
                fx11a.GroupCollection.Add(ProductZoneDescription.Name);
                res.Fields.Add(fx11a);

                var fx18 = new Field();
                fx18.Name = "Room Name";
                fx18.mlCode = "globalCaptionRoomName";
                fx18.GroupCollection = new List<string>();
                fx18.GroupCollection.Add(MEPConsumer.Name);
                fx18.GroupCollection.Add(ProductZoneDescription.Name);
                res.Fields.Add(fx18);

                var fx11 = new Field();
                fx11.Name = "Room Number";
                fx11.mlCode = "globalCaptionRoomNumber";
                fx11.GroupCollection = new List<string>();
                fx11.GroupCollection.Add(MEPConsumer.Name);
                fx11.GroupCollection.Add(ProductZoneDescription.Name);
                res.Fields.Add(fx11);

                var fx2 = new Field();
                fx2.Name = "Category";
                fx2.mlCode = "globalCaptionCategory";
                fx2.GroupCollection = new List<string>();
                fx2.GroupCollection.Add(MEPConsumer.Name);
                fx2.GroupCollection.Add(General.Name);
                res.Fields.Add(fx2);

                var fx3 = new Field();
                fx3.Name = "Family";
                fx3.mlCode = "globalCaptionFamily";
                fx3.GroupCollection = new List<string>();
                fx3.GroupCollection.Add(MEPConsumer.Name);
                fx3.GroupCollection.Add(General.Name);
                res.Fields.Add(fx3);

                var fx4 = new Field();
                fx4.Name = "Type";
                fx4.mlCode = "globalCaptionType";
                fx4.GroupCollection = new List<string>();
                fx4.GroupCollection.Add(MEPConsumer.Name);
                fx4.GroupCollection.Add(General.Name);
                res.Fields.Add(fx4);

                var fx5 = new Field();
                fx5.Name = "Phase";
                fx5.mlCode = "globalCaptionPhase";
                fx5.GroupCollection = new List<string>();
                fx5.GroupCollection.Add(MEPConsumer.Name);
                fx5.GroupCollection.Add(General.Name);
                res.Fields.Add(fx5);

                var fx6 = new Field();
                fx6.Name = "Mark";
                fx6.mlCode = "globalCaptionMark";
                fx6.GroupCollection = new List<string>();
                fx6.GroupCollection.Add(MEPConsumer.Name);
                fx6.GroupCollection.Add(General.Name);
                res.Fields.Add(fx6);

                var fx7 = new Field();
                fx7.Name = "Id";
                fx7.mlCode = "globalCaptionId";
                fx7.GroupCollection = new List<string>();
                fx7.GroupCollection.Add(MEPConsumer.Name);
                fx7.GroupCollection.Add(General.Name);
                res.Fields.Add(fx7);

                var fx8 = new Field();
                fx8.Name = "Functionality";
                fx8.mlCode = "globalCaptionFunctionality";
                fx8.GroupCollection = new List<string>();
                // Functionality is the only Architectural field listed under no second group.
                fx8.GroupCollection.Add(MEPConsumer.Name);

                res.Fields.Add(fx8);

                var fx9 = new Field();
                fx9.Name = "Host Family";
                fx9.mlCode = "globalCaptionHostFamily";
                fx9.GroupCollection = new List<string>();
                fx9.GroupCollection.Add(MEPConsumer.Name);
                fx9.GroupCollection.Add(General.Name);
                res.Fields.Add(fx9);

                var fx10 = new Field();
                fx10.Name = "Host Type";
                fx10.mlCode = "globalCaptionHostType";
                fx10.GroupCollection = new List<string>();
                fx10.GroupCollection.Add(MEPConsumer.Name);
                fx10.GroupCollection.Add(General.Name);
                res.Fields.Add(fx10);

                var fx12 = new Field();
                fx12.Name = "Host Mark";
                fx12.mlCode = "globalCaptionHostMark";
                fx12.GroupCollection = new List<string>();
                fx12.GroupCollection.Add(MEPConsumer.Name);
                fx12.GroupCollection.Add(General.Name);
                res.Fields.Add(fx12);

                var fx13 = new Field();
                fx13.Name = "Host ID";
                fx13.mlCode = "globalCaptionHostID";
                fx13.GroupCollection = new List<string>();
                fx13.GroupCollection.Add(MEPConsumer.Name);
                fx13.GroupCollection.Add(General.Name);
                res.Fields.Add(fx13);

                var fx14 = new Field();
                fx14.Name = "Space Name";
                fx14.mlCode = "globalCaptionSpaceName";
                fx14.GroupCollection = new List<string>();
                // From here the space, zone, system and section fields belong to Mechanical alone
                // and do not appear under Architectural.
                fx14.GroupCollection.Add(ProductZone.Name);
                res.Fields.Add(fx14);

                var fx15 = new Field();
                fx15.Name = "Space Number";
                fx15.mlCode = "globalCaptionSpaceNumber";
                fx15.GroupCollection = new List<string>();
                fx15.GroupCollection.Add(ProductZone.Name);

                res.Fields.Add(fx15);

                var fx16 = new Field();
                fx16.Name = "Zone Name";
                fx16.mlCode = "globalCaptionZoneName";
                fx16.GroupCollection = new List<string>();
                fx16.GroupCollection.Add(ProductZone.Name);

                res.Fields.Add(fx16);

                var fx17 = new Field();
                fx17.Name = "System Type";
                fx17.mlCode = "globalCaptionSystemType";
                fx17.GroupCollection = new List<string>();
                fx17.GroupCollection.Add(ProductZone.Name);

                res.Fields.Add(fx17);

                var fx19 = new Field();
                fx19.Name = "System Name";
                fx19.mlCode = "globalCaptionSystemName";
                fx19.GroupCollection = new List<string>();
                fx19.GroupCollection.Add(ProductZone.Name);

                res.Fields.Add(fx19);

                var fx20 = new Field();
                fx20.Name = "Section";
                fx20.mlCode = "globalCaptionSection";
                fx20.GroupCollection = new List<string>();
                fx20.GroupCollection.Add(ProductZone.Name);
                res.Fields.Add(fx20);

                var fx21 = new Field();
                fx21.Name = "BID_Phase";
                fx21.mlCode = "globalCaptionBID_Phase";
                fx21.GroupCollection = new List<string>();
                // The two cost fields belong only to Costs; res.Fields keeps the order in which
                // the fields are added.
                fx21.GroupCollection.Add(ProductZoneCategory.Name);
                res.Fields.Add(fx21);

                var fx23 = new Field();
                fx23.Name = "BID_Keynote";
                fx23.mlCode = "globalCaptionBID_Keynote";
                fx23.GroupCollection = new List<string>();
                fx23.GroupCollection.Add(ProductZoneCategory.Name);

                res.Fields.Add(fx23);

                // Assigned before the selection is loaded, so a failure while loading or saving
                // the selection still returns the finished catalogue.
                filter = res;

                // Any exception while reading the stored selection is treated the same as having
                // no stored selection.
                try
                {
                    filterSelected = filter.DeserializeSelected();
                }
                catch
                {
                    filterSelected = null;
                }

                // Reached when nothing was stored or reading failed. On first use the selection
                // becomes Fields = ["Level"] with empty Groups.
                if (filterSelected == null)
                {
                    filterSelected = new ElementFilterSelected();

                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();
                    filterSelected.Fields.Add("Level");

                    // Writing the default back lets later calls read it from storage. If this
                    // write throws, filterSelected still holds the default object, because the
                    // outer catch leaves it assigned.
                    filter.SerializeSelected(filterSelected);

                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Returns the selected field names that no parameter in SelectedParameters matches, in
        /// selection order. For example, a selection of ["Level","Mark"] with parameters named only
        /// "Level" gives ["Mark"]. A name repeated in the selection is reported once per
        /// occurrence.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> res = new List<string>();

            ElementFilter filter;
            ElementFilterSelected filterSelected;
            // The returned filter is not used; only the selection matters here.
            GetFilter(out filter, out filterSelected);
            // Needs a non-null filterSelected, which holds unless GetFilter failed before the
            // selection was built.
            foreach (var filterField in filterSelected.Fields)
            {
                bool isExist = false;
                foreach (var parameter in SelectedParameters)
                {
                    // Matching is exact, case-sensitive string equality, so "level" does not match
                    // "Level"; SelectedParameters itself must be non-null.
                    if (parameter.Name == filterField)
                    {
                        isExist = true;
                        break;
                    }
                }

                if (!isExist)
                {
                    res.Add(filterField);
                }

            }

            return res;
        }
    }
}
