namespace Garrolor.CH.GeosProServicesApi.Domain.Deserializers.InterlisModel
{
    using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
    using Garrolor.CH.GeosProServicesApi.Domain.Models.ExportSchema;
    using Garrolor.CH.Utils.Result;
    using log4net;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    ///     Deserializes an Interlis model export file into an <see cref="InterlisModelExportSchema"/>.
    /// </summary>
    /// <param name="path">The path to the Interlis model export file.</param>
    public class InterlisModelExportDeserializer(string path) : IInterlisModelExportDeserializer
    {
        /// <summary>
        /// The logger is named after this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string _path = path;

        /// <summary>
        ///     Loads and builds a <see cref="DataModel"/> from an Interlis model export file.
        /// </summary>
        /// <returns>A <see cref="Result{T}"/> containing the <see cref="DataModel"/> if successful, or an error message if failed.</returns>
        public Result<DataModel> LoadInterlisModelExportSchemaIntoDataModel()
        {
            #nullable disable
            // Every call reads and parses the file again; nothing is cached.
            Result<InterlisModelExportSchema> schemaResult = DeserializeInterlisModelExportSchema();
            #nullable enable

            if (!schemaResult.Success)
            {
                return Result<DataModel>.FromError(schemaResult.ToPrettyString());
            }

            // BuildDataModel runs outside the try block. Exceptions it throws propagate instead of
            // becoming an error Result.
            DataModel dataModel = DataModelBuilder.BuildDataModel(schemaResult.Value);
            return Result<DataModel>.FromValue(dataModel);
        }

        /// <summary>
        /// Deserializes an Interlis model export file into an <see cref="InterlisModelExportSchema"/> object.
        /// </summary>
        /// <returns>
        ///    A <see cref="Result{InterlisModelExportSchema}"/> containing the deserialized schema if successful,
        ///    or an error message if an exception occurred.
        /// </returns>
        private Result<InterlisModelExportSchema> DeserializeInterlisModelExportSchema()
        {
            InterlisModelExportSchema interlisXsdExportSchema;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(InterlisModelExportSchema));

                using (StreamReader reader = new StreamReader(_path))
                {
                    // With no resolver, external DTDs and entities named in the file are not
                    // fetched.
                    XmlReaderSettings xmlReaderSettings = new XmlReaderSettings { XmlResolver = null };
                    using (XmlReader xmlReader = XmlReader.Create(reader, xmlReaderSettings))
                    {
                        interlisXsdExportSchema = (InterlisModelExportSchema)serializer.Deserialize(xmlReader);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure becomes an error Result: a missing file, unreadable XML, or content
                // that does not fit the schema type. The message carries the full exception text,
                // including the stack trace.
                Log.Error(exception);
                string message = $"Failed to load Interlis model export from XML file '{_path}' due to an error: {exception}";
                return Result<InterlisModelExportSchema>.FromError(message);
            }

            return Result<InterlisModelExportSchema>.FromValue(interlisXsdExportSchema);
        }
    }
}
