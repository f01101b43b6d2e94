/*
 * Renders a preview image of selected table rows on a map. GetMap validates the request, loads the
 * geometries and a bounding box through the domain services, and caches a MapConfig under a new
 * GUID. It then asks the PDF service to render, as an image, a page whose URL carries that GUID,
 * fetches any WMS background layers, and merges everything into PNG or JPEG. GetConfig serves
 * cached configs by GUID, and GetForegroundImage removes the entry when its request ends. The
 * cache and the HttpClient are static, so every controller instance shares them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Map;
using Garrolor.CH.GeosProServicesApi.Domain.Deserializers.MapServiceConfig;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Map;
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Providers;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration.Services;
using Garrolor.CH.GeosProServicesApi.Providers.Factories;
using Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map;
using Garrolor.CH.Utils.Extensions;
using Garrolor.CH.Utils.Result;
using log4net;
using Settings = Garrolor.CH.GeosProServicesApi.WebAPI.Properties.Settings;
using Resources = Garrolor.CH.GeosProServicesApi.WebAPI.Properties.Resources;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Controllers
{
    [RoutePrefix("api/Map")]
    public class MapController : ApiController
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// One provider for the Map service type, shared by all requests; GetMap uses it to check
        /// whether the service is enabled for the requested database alias.
        /// </summary>
        private static readonly ServiceConfigurationProvider ServiceConfigurationProvider =
            new ServiceConfigurationProvider(ServiceType.Map, false);

        private readonly IBoundingBoxService _boundingBoxService;
        private readonly IGeometryService _geometryService;
        private readonly IDataModelProviderFactory _dataModelProviderFactory;
        /// <summary>
        /// Shared by all instances. The first constructor creates it only when none exists yet, and
        /// the second replaces it with the injected client.
        /// </summary>
        private static HttpClient _httpClient;
        /// <summary>
        /// Holds configs between requests. GetMap adds one entry per image request, GetConfig reads
        /// it by GUID, and GetForegroundImage removes it.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, MapConfig> MapConfigCache = new ConcurrentDictionary<Guid, MapConfig>();

        public MapController(IBoundingBoxService boundingBoxService, IGeometryService geometryService, IDataModelProviderFactory dataModelProviderFactory)
        {
            _dataModelProviderFactory = dataModelProviderFactory ?? throw new ArgumentNullException(nameof(dataModelProviderFactory));
            _boundingBoxService = boundingBoxService ?? throw new ArgumentNullException(nameof(boundingBoxService));
            _geometryService = geometryService ?? throw new ArgumentNullException(nameof(geometryService));

            //If there is no httpcient in ningect configuration use default one instead
            if (_httpClient == null) _httpClient = new HttpClient();
        }

        /// <summary>
        /// Same checks as the other constructor, plus a required client that becomes the shared
        /// static client for all later requests.
        /// </summary>
        public MapController(IBoundingBoxService boundingBoxService, IGeometryService geometryService, IDataModelProviderFactory dataModelProviderFactory, HttpClient httpClient)
        {
            _dataModelProviderFactory = dataModelProviderFactory ?? throw new ArgumentNullException(nameof(dataModelProviderFactory));
            _boundingBoxService = boundingBoxService ?? throw new ArgumentNullException(nameof(boundingBoxService));
            _geometryService = geometryService ?? throw new ArgumentNullException(nameof(geometryService));
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        /// <summary>
        /// Create map to preview objects
        /// </summary>
        /// <param name="args">Needed arguments to create map</param>
        /// <returns>PNG image</returns>
        /// <remarks>
        /// Sample request:
        ///
        ///     POST /api/Map
        ///     {
        ///       "databaseAlias": "geosconnect",
        ///       "tableName": "geos_par_catalog.mapmarks",
        ///       "geomColumn": "geom",
        ///       "idColumn": "id",
        ///       "ids": "9283"
        ///     }
        ///
        /// </remarks>
        /// <response code="200">Image created</response> 
        /// <response code="400">Bad Request - Missing arguments</response>
        /// <response code="403">Forbidden - Service is not active</response>
        /// <response code="500">Server Error</response>
        [HttpPost]
        public async Task<IHttpActionResult> GetMap(MapRequestArguments args)
        {
            // Uses null-conditional access so the request is logged even when the body could not
            // be bound and args is null.
            Log.Debug($"get map image for table name '{args?.TableName}' and ids '{args?.Ids}'");

            // Checks run in a fixed order and the first failing one answers. A null body, an
            // unknown alias and missing fields give 400, while a disabled service gives 403.
            if (args == null)
            {
                var message = Resources.RequestArgumentsNullError;
                Log.Error(message);
                return BadRequest(message);
            }

            if (!DatabaseConfigurationProvider.Has(args.DatabaseAlias))
            {
                var message = Resources.DatabaseNotConfiguredError;
                Log.Error(message);
                return BadRequest(message);
            }

            if (!ServiceConfigurationProvider.IsEnabled(args.DatabaseAlias))
            {
                var message = Resources.ServiceTypeNotActiveError;
                Log.Error(message);
                return Content(HttpStatusCode.Forbidden, message);
            }

            // Table name, id column and ids are required, but the geometry column is not, because
            // it can be derived from the schema below.
            if (string.IsNullOrEmpty(args.TableName))
            {
                var message = "table name is missing";
                Log.Error(message);
                return BadRequest(message);
            }

            if (string.IsNullOrEmpty(args.IdColumn))
            {
                var message = "id column is missing";
                Log.Error(message);
                return BadRequest(message);
            }

            if (string.IsNullOrEmpty(args.Ids))
            {
                var message = "list of ids is missing";
                Log.Error(message);
                return BadRequest(message);
            }

            var databaseConfig = DatabaseConfigurationProvider.Get(args.DatabaseAlias);
            var provider = _dataModelProviderFactory.GetProvider(databaseConfig.Alias);

            // The schema is needed both to verify the id column and to find a default geometry
            // column; a failed lookup answers 500 with the result's text.
            var schemaResult = provider.GetSchema(args.TableName);

            if (!schemaResult.Success)
            {
                var message = schemaResult.ToPrettyString();
                Log.Error(message);
                return Content(HttpStatusCode.InternalServerError, message);
            }
            
            // The comparison is case-insensitive on both sides, so an idColumn of "ID" matches a
            // schema column "id".
            if (!schemaResult.Value.Columns.Select(x => x.Key.ToLower()).Contains(args.IdColumn.ToLower()))
            {
                var message = $"idColumn << {args.IdColumn} >> not found";
                Log.Error(message);
                return BadRequest(message);
            }

            // Only a null GeomColumn falls back to the schema; an empty string skips the fallback
            // and then fails the check below with 400.
            var geomColumn = args.GeomColumn ?? GeometryFieldService.GetGeometryField(schemaResult.Value);
            if (string.IsNullOrEmpty(geomColumn))
            {
                var message = $"no geometry column defined for table {args.TableName}";
                Log.Error(message);
                return BadRequest(message);
            }            

            // The map service config is read from the configured path on every request; if reading
            // fails, the response is 500.
            Result<MapServiceConfig> mapServiceConfigResult =
                MapServiceConfigDeserializer.DeserializeConfig(Settings.Default.MapServiceConfigPath);

            if (!mapServiceConfigResult.Success)
            {
                var message = mapServiceConfigResult.ToPrettyString();
                Log.Error(message);
                return Content(HttpStatusCode.InternalServerError, message);
            }

            MapServiceConfig mapServiceConfig = mapServiceConfigResult.Value;

            IList<string> ids = null;
            // The list is split on commas only, so "12,15" becomes the two ids "12" and "15".
            if (!string.IsNullOrEmpty(args.Ids)) ids = args.Ids.Split(',').ToList();

            // Each geometry comes back in two forms: GeoJSON goes into the map config for
            // rendering, and WKT is used to compute the bounding box.
            IList<(string geoJson, string wkt)> geometries
                = _geometryService.GetGeometries(databaseConfig, args.TableName, geomColumn, args.IdColumn, ids);

            // When no rows match the ids, no geometries come back and the request answers 400.
            if (!geometries.Any())
            {
                var message = Resources.NoGeometryError;
                Log.Error(message);
                return BadRequest(message);
            }

            var wkts = geometries.Select(geom => geom.wkt).ToList();
            // The same bounding box string goes into the map config and into each WMS request, so
            // the foreground and the background layers cover the same extent.
            var boundingBox = 
                _boundingBoxService.GetBoundingBoxParameter(
                    databaseConfig, wkts, args.Height, args.Width, args.Scale, args.BorderWidth);

            var configGuid = Guid.NewGuid();

            // The style is the first one whose TableName equals DeconstructTableName of the
            // request table, ignoring case; otherwise the first style marked IsDefault is used,
            // and Style stays null when neither exists.
            var mapConfig = new MapConfig
            {
                Geometry = geometries.Select(geom => geom.geoJson).ToList(),
                BoundingBox = boundingBox,
                Width = args.Width,
                Height = args.Height,
                //Get style from config for provided tableName or use default fallback
                Style = mapServiceConfig.Styles.FirstOrDefault(style => style.TableName != null &&
                                                                        style.TableName.Equals(TableNameUtilsCommon.DeconstructTableName(args.TableName),
                                                                            StringComparison.CurrentCultureIgnoreCase)) ??
                        mapServiceConfig.Styles.FirstOrDefault(style => style.IsDefault)
            };
            
            // The entry must be in the cache before the foreground request starts, because the
            // render URL carries only the GUID. A GUID collision answers 409.
            if (!MapConfigCache.TryAdd(configGuid, mapConfig)) return Conflict();

            // Only the exact string "jpeg" selects JPEG; anything else, including "JPEG" or null,
            // gives PNG.
            var imageFormat = args.Format == "jpeg" ? ImageFormat.Jpeg : ImageFormat.Png;
            // The foreground request is started before the background layers so that it runs while
            // they are fetched.
            var foregroundImageTask = GetForegroundImage(configGuid);

            // Backgrounds are matched by exact alias; with no match, layerTasks stays empty and
            // only the foreground image is merged.
            var mapBackground = mapServiceConfig.Backgrounds.Find(bg => bg.Alias == args.BackgroundAlias);
            var layerTasks = new List<Task<HttpResponseMessage>>();
            if (mapBackground != null)
            {
                foreach (var layer in mapBackground.Layers)
                {
                    // Each layer request runs on its own long-running task, and WaitAll blocks
                    // until every one of them has finished.
                    layerTasks.Add(Task.Factory.StartNew(() => GetLayerImage(layer, args.Width, args.Height, boundingBox).Result, TaskCreationOptions.LongRunning));
                }
                var tasks = layerTasks.ToArray();
                Task.WaitAll(tasks);
            }
            
            var layerContents = new List<byte[]>();
            // Responses are read in layer order, and the first non-success status stops the
            // request with that upstream status and body.
            foreach (var layerResponse in layerTasks.Select(x => x.Result).ToList())
            {
                var layerContent = await layerResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!layerResponse.IsSuccessStatusCode) return ServiceError("WMS request error", layerResponse.StatusCode, layerContent);
                layerContents.Add(layerContent);
            }
  
            var foregroundResponse = await foregroundImageTask.ConfigureAwait(false);
            var foregroundContent = await foregroundResponse.Content.ReadAsByteArrayAsync()
                .ConfigureAwait(false);
            // The foreground is read only after the layers have been checked, so a layer error is
            // reported even when the print service also fails.
            if (!foregroundResponse.IsSuccessStatusCode) return ServiceError("Print service error", foregroundResponse.StatusCode, foregroundContent);

            // The merge receives the foreground bytes, the layer bytes in background order and the
            // chosen format; a failed merge answers 500.
            Result<byte[]> result = ImageService.MergeImagesAndConvert(foregroundContent, layerContents, imageFormat);
            if (!result.Success) return Content(HttpStatusCode.InternalServerError, new HttpError("Error merge layer images"));

            var response = new HttpResponseMessage {Content = new ByteArrayContent(result.Value)};

            // The Content-Type is chosen from the same imageFormat used for the merge, so the
            // header matches the bytes.
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(
                imageFormat.Equals(ImageFormat.Jpeg)
                    ? "image/jpeg"
                    : "image/png"
            );

            return ResponseMessage(response);
        }
        
        /// <summary>
        /// Get cached map config for provided guid
        /// </summary>
        /// <param name="guid">Guid of the map config</param>
        /// <returns>MapConfig</returns>
        [Route("config/{guid}"), HttpGet]
        public IHttpActionResult GetConfig(Guid guid)
        {
            Log.Debug("get map config");
            // Entries are removed once the foreground request ends, so both an already-used GUID
            // and an unknown one answer 410 Gone.
            if (!MapConfigCache.TryGetValue(guid, out MapConfig result)) return StatusCode(HttpStatusCode.Gone);
            return Ok(result);
        }

        private IHttpActionResult ServiceError(string message, HttpStatusCode statusCode, byte[] content)
        {
            // The upstream body is decoded as UTF-8 and placed in the message, and the upstream
            // status code is passed back unchanged.
            var error = $"{message} ({statusCode}): {Encoding.UTF8.GetString(content)}";
            Log.Error(error);
            return Content(statusCode, new HttpError(error));
        }

        /// <summary>
        /// Sends the print service request for the rendered map page. Exceptions are logged and
        /// rethrown, and the finally block removes the cache entry on both success and failure, so
        /// entries do not pile up.
        /// </summary>
        private async Task<HttpResponseMessage> GetForegroundImage(Guid configGuid)
        {
            var requestUri = BuildImageRequestUri(configGuid);
            try
            {
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri))
                {
                    Log.Debug("Send PDF request");
                    return await _httpClient.SendAsync(requestMessage).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Print PDF error: " + ex.GetFullMessage(), ex);
                throw;
            }
            finally
            {
                // the render page has read its map config
                MapConfigCache.TryRemove(configGuid, out _);
            }
        }

        /// <summary>
        /// Build request URI for intern print service request.
        /// This URI is used in final PDF request URI as parameter
        /// </summary>
        /// <param name="configGuid">Guid of the cached map config</param>
        /// <returns>Request URI for intern print service request</returns>
        private Uri BuildImageRequestUri(Guid configGuid)
        {
            // With host {host}, the render URL is "{host}/render?configGuid={guid}". The whole URL
            // is URL-encoded so that its own query survives as the value of the print service's
            // url parameter.
            var webGosHost = Settings.Default.GeosProServicesAppPath;
            var mapComponentUrl = $"{webGosHost}/render?configGuid={configGuid}";
            var mapComponentUrlEncoded = HttpUtility.UrlEncode(mapComponentUrl);
            Log.Debug("Map component URL: " + mapComponentUrl);

            var pdfServiceUrl = Settings.Default.PdfServiceUrl;
            var imageParameter = "&image=true";
            
            // The result has the form "{PdfServiceUrl}?url={encoded render URL}&image=true"; the
            // image flag asks the print service for an image instead of a PDF.
            var requestUrl = pdfServiceUrl + "?url=" + mapComponentUrlEncoded + imageParameter;
            Log.Debug($"PDF service URL: {requestUrl}");
            return new Uri(requestUrl);
        }

        private async Task<HttpResponseMessage> GetLayerImage(MapLayer mapLayer, int width, int height, string boundingBox)
        {
            // The check compares exact types, so only MapLayerWms itself is accepted, not a
            // subclass; any other layer throws NotImplementedException, which faults that layer's
            // task.
            if (mapLayer.GetType() != typeof(MapLayerWms))
            {
                Log.Error("layer type is not implemented");
                throw new NotImplementedException();
            }

            MapLayerWms wmsLayer = (MapLayerWms)mapLayer;
            var uriBuilder = new UriBuilder(wmsLayer.Url);
            // Parameters already present in the layer URL are kept, and the ones set below
            // overwrite entries with the same name.
            var queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);
            queryParams["layers"] = wmsLayer.Layers;
            // Width and height are set only when they are positive; otherwise any value already in
            // the layer URL stays in place.
            if (width > 0) queryParams["width"] = width.ToString();
            if (height > 0) queryParams["height"] = height.ToString();
            queryParams["bbox"] = boundingBox;
            // The CRS is fixed, so the bounding box must be in that reference system; a
            // transparent PNG is requested so the layers can be stacked over one another.
            queryParams["crs"] = "EPSG:2056";
            queryParams["format"] = "image/png";
            queryParams["transparent"] = "true";
            uriBuilder.Query = queryParams.ToString();
            var requestUri = uriBuilder.Uri;

            Log.Debug($"Background WMS URL: {requestUri}");

            try
            {
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri))
                {
                    // Basic authentication is added only when both username and password are
                    // non-empty. The header value is the Base64 of "username:password" encoded as
                    // UTF-8.
                    if (!string.IsNullOrEmpty(wmsLayer.Username) && !string.IsNullOrEmpty(wmsLayer.Password))

                    {
                        var authBytes = Encoding.UTF8.GetBytes($"{wmsLayer.Username}:{wmsLayer.Password}");
                        var authBase64 = Convert.ToBase64String(authBytes);
                        requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic", authBase64);
                    }

                    Log.Debug("Send WMS request");
                    return await _httpClient.SendAsync(requestMessage).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Background WMS error: " + ex.GetFullMessage(), ex);
                throw;
            }
        }
    }
}
