/*
 * Writes each unhandled Web API exception to log4net at error level, together with the request's
 * HTTP method and URI; Startup registers it as an exception logger.
 */
using System;
using System.Reflection;
using System.Web.Http.ExceptionHandling;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Utils
{
	public class Log4NetExceptionLogger : ExceptionLogger
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public override void Log(ExceptionLoggerContext context)
		{
			Logger.Error($"Unhandled exception processing {context.Request.Method} for {context.Request.RequestUri}: {context.Exception}");
		}
	}
}
