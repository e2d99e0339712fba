/*
 * Holds a named, captioned list of rule parameter sets stored as XML, with ".xml" appended to the
 * serialization name. The resource-aware Deserialize also links each set's resource to a matching
 * ResourceManager, and each parameter's type and data table. Serialize and the string-based
 * Deserialize do no such linking. Every public method logs exceptions and returns null or nothing
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Resources;
using System.Data;
using PelreLia.Revit.BID.ExtentionsSmartBrowser.Utilities;

namespace PelreLia.Revit.BID.ExtentionsSmartBrowser.Common.Serializations.RuleParameters
{
    public class RuleParameterSetSet
    {
        public List<RuleParameterSet> Items;
        public string Name;

        public string ConfigurationPrefix;
        public string Caption;

        public RuleParameterSetSet()
        {

        }

        /// <summary>
        /// Matches names with ordinal, case-sensitive string equality and returns the first hit, so
        /// duplicate names resolve to the earliest entry; no match or a null Items gives null.
        /// </summary>
        public RuleParameterSet GetRuleParameterSet( string name )
        {
            try
            {
                foreach( var ruleParameterSet in Items )
                {
                    if( ruleParameterSet.Name == name )
                        return ruleParameterSet;
                }

            }
            catch( Exception ex )
            {
                DebugUtilities.WriteLine( " GetRuleParameterSet(string name)  ", ex, this );

            }

            return null;
        }

        public static RuleParameterSetSet Deserialize( string serializationName,
        List<ResourceManager> listResourceManager, DataSet dataTables, RuleParameterSetSet rps = null )
        {
            try
            {
                RuleParameterSetSet ruleParameterSetSet = rps;

                // A supplied rps is linked in place instead of reading the file; a null load
                // result makes the loop below throw, so null is returned after logging.
                if( ruleParameterSetSet == null )
                    ruleParameterSetSet = ApplicationData.DeserializeXml( typeof( RuleParameterSetSet ), serializationName + ".xml" ) as RuleParameterSetSet;

                foreach( var ruleParameterSet in ruleParameterSetSet.Items )
                {
                    // A resource is linked only when both Value and BaseName are non-empty; when
                    // no manager matches BaseName, the existing Resource value stays.
                    if( ruleParameterSet.Resource != null && !string.IsNullOrEmpty( ruleParameterSet.Resource.Value ) && !string.IsNullOrEmpty( ruleParameterSet.Resource.BaseName ) )
                    {
                        var rm = ResourcesUtilities.GetResourceManager( listResourceManager, ruleParameterSet.Resource.BaseName );
                        if( rm != null )
                            ruleParameterSet.Resource.Resource = rm;
                    }
                    foreach( var ruleParameter in ruleParameterSet.RuleParameters )
                    {
                        // Type.GetType returns null when the name cannot be resolved, such as a
                        // type outside the calling assembly and mscorlib given without its
                        // assembly name.
                        ruleParameter.DataType = Type.GetType( ruleParameter.DataTypeString );
                        if( ruleParameter.DataSource != null )
                        {
                            DataTable dataTable = null;
                            // Errors here, such as a null dataTables, are swallowed so the
                            // remaining parameters still get linked; an unknown table name gives
                            // null and leaves DataTable unchanged.
                            try
                            {
                                dataTable = dataTables.Tables[ruleParameter.DataSource.DataTableName];
                                if( dataTable != null )
                                    ruleParameter.DataSource.DataTable = dataTable;
                            }
                            catch { }
                        }
                    }

                }
                return ruleParameterSetSet;
            }
            catch( Exception ex )
            {
                DebugUtilities.WriteLine( "   Deserialize(string serializationName)  ", ex );
            }

            return null;
        }
        public void Serialize( string serializationName )
        {

            try
            {
                ApplicationData.SerializeXml( this, serializationName + ".xml" );
            }
            catch( Exception ex )
            {
                DebugUtilities.WriteLine( "   Serialize()  ", ex );
            }
        }
        public static RuleParameterSetSet Deserialize( string s )
        {
            try
            {
                // Reads the XML from the string itself, and does not set resources, data types or
                // data tables.
                return Serializer.DeserializeXml( s, typeof( RuleParameterSetSet ) ) as RuleParameterSetSet;
            }
            catch( Exception ex )
            {
                DebugUtilities.WriteLine( " Deserialize(string s)  ", ex );

            }
            return null;
        }
    }
}
