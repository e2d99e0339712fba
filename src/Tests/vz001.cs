using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Common;
using System.Windows.Forms;
using System.IO;
using Autodesk.Revit.Exceptions;
namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Tests
{
    public class vz001
    {
        /// <summary>
        /// Builds a transient energy analysis model only to read its openings, one line each.
        /// </summary>
        public static string GetAnalyticalOpenings_test( ExternalCommandData commandData )
        {
            var _document =  commandData.Application.ActiveUIDocument.Document;

            var option = new EnergyAnalysisDetailModelOptions();
            option.SimplifyCurtainSystems = true;
            option.IncludeShadingSurfaces = false;

            // The detail model is created from the whole document; the options above keep curtain
            // systems simplified and leave shading surfaces out.
            var eadm = EnergyAnalysisDetailModel.Create(_document, option);

            IList<EnergyAnalysisOpening> eao = eadm.GetAnalyticalOpenings();

            // Openings whose host id gives no element are skipped. Each Select wraps the previous
            // anonymous object, so later steps reach back through nested item2 members; the last
            // step flattens them into id, mark, height, width and area.
            var list10 = (from item in eao
                                 let element = _document.get_Element( item.OriginatingElementId.HostElementId )
                                 where element != null
                                 select new { item, element }
        ).Select( item2 => new { item2, Height = MyUnit.CovertFromAPI( DisplayUnitType.DUT_MILLIMETERS, item2.item.Height ) }
        ).Select( item2 => new { item2, Width = MyUnit.CovertFromAPI( DisplayUnitType.DUT_MILLIMETERS, item2.item2.item.Width ) }
        ).Select( item2 => new { item2, area = MyUnit.CovertFromAPI( DisplayUnitType.DUT_SQUARE_METERS, item2.item2.item2.item.GetPolyloop().ComputeArea() ) }
        ).Select( item2 => new { item2, mark = ElementInfoCS.GetParameterValueString( item2.item2.item2.item2.element, BuiltInParameter.ALL_MODEL_MARK ) }
        ).Select( item2 => new { id = item2.item2.item2.item2.item2.element.Id, item2.mark, Height = item2.item2.item2.item2.Height, Width = item2.item2.item2.Width, area = item2.item2.area }
);
            string openings = string.Join( Environment.NewLine, list10 );
            // Disposed before return because the model is not needed after the openings are read.
            eadm.Dispose();
            return openings;
        }
        public static void vzTestMyShema( ExternalCommandData commandData )
        {


        }
        public static void vzStoreDataInWall( ExternalCommandData commandData )
        {
            var wall = ElementInfoCS.GetElementSelected( commandData ) as Wall;

            var curve = MyGeometry.GetLocationCurveCurve( wall );

            // Normalized parameter 0.5 picks the curve's midpoint, whatever the wall length.
            var dataToStore = curve.Evaluate( 0.5, true );

            vzStoreDataInWall( wall, dataToStore );
        }

        public static void vzStoreDataInWall( Wall wall, XYZ dataToStore )
        {
            // The schema identity is this fixed GUID, so every call builds the same schema and
            // entities written by different calls share one layout.
            SchemaBuilder builder = new SchemaBuilder( new Guid( "720080CB-DA99-40DC-9415-E53F280AA1F0" ) );
            builder.SetReadAccessLevel( AccessLevel.Public );
            // Write access is limited to the vendor set below, while any add-in may read the data.
            builder.SetWriteAccessLevel( AccessLevel.Vendor );

            // set the vendor id.
            builder.SetVendorId( "VNDR" );

            // create a simple XYZ field
            FieldBuilder fieldBuilder =
                builder.AddSimpleField( "WireSpliceLocation", typeof( XYZ ) );

            // set the field units.
            fieldBuilder.SetUnitType( UnitType.UT_Length );

            // a brief description of the field.
            fieldBuilder.SetDocumentation(
                "A stored location value representing a wiring splice in a wall." );

            // Schema and field share the name used in GetField below; a mismatch there would make
            // GetField return no field.
            builder.SetSchemaName( "WireSpliceLocation" );

            // register the schema
            Schema schema = builder.Finish();

            // create an instance of the value to store.
            Entity entity = new Entity( schema );

            Field stringField = schema.GetField( "WireSpliceLocation" );

            // The value is stored with length units, so the display unit given here controls how
            // the point is converted before storage.
            entity.Set<XYZ>( stringField, dataToStore, DisplayUnitType.DUT_METERS );

            // Replaces any entity of this schema already on the wall.
            wall.SetEntity( entity );

            // verify the storage of the field value.

            Entity readEntity = wall.GetEntity( schema );
            // Reading back in two units shows the stored length converted per request; both values
            // are left unused.
            XYZ readDataMETERS = readEntity.Get<XYZ>(
                schema.GetField( "WireSpliceLocation"), DisplayUnitType.DUT_METERS );

            XYZ readDataMILLIMETERS = readEntity.Get<XYZ>(
                schema.GetField( "WireSpliceLocation" ), DisplayUnitType.DUT_MILLIMETERS );

        }


    }
}
