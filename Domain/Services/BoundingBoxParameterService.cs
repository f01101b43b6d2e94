using System;
using System.Globalization;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
	/// <summary>
	/// Turns a WKT polygon or point into a "minX,minY,maxX,maxY" string, sized either by a map
	/// scale or to the height/width ratio of the map window.
	/// </summary>
	public class BoundingBoxParameterService
	{
		private readonly double _height;
		private readonly double _width;
		private readonly double? _scale;
		private readonly double _borderWidth;

		/// <summary>
		/// Height and width are in the same unit as the scale step below. A zero width or height
		/// gives an infinite or NaN window ratio.
		/// </summary>
		public BoundingBoxParameterService(int height, int width, double? scale, double borderWidth)
		{
			_height = Convert.ToDouble(height);
			_width = Convert.ToDouble(width);
			_scale = scale;
			_borderWidth = borderWidth;
		}

		public string BuildBoundingBoxParameter(string boundingBoxWkt)
		{
			//parse coordinates from bounding box wkt, can be either polygon or point
			var (minX, minY, maxX, maxY) = BoundingBoxPolygonParser.Parse(boundingBoxWkt);

			//bounding box polygon coordinates can touch objects near edge of bounding box -> add some distance (aka border width)
			(minX, minY, maxX, maxY) = AddBorder(minX, minY, maxX, maxY);

			if(_scale.HasValue)
			{
				//either use scale for calculating distance in x and y directions...
				(minX, minY, maxX, maxY) = ApplyScale(minX, minY, maxX, maxY, _scale.Value);
			}
			else
			{
				//... or keep up original bounding box height and or width and resize the other dimension respectively,
				//to meet the ratio of the printable map area
				(maxX, minX, maxY, minY) = EqualizeHeightToWidthRatioOfBBoxAndWindow(maxX, minX, maxY, minY);
			}

			return BuildParameterString(minX, minY, maxX, maxY);
		}

		private (double minX, double minY, double maxX, double maxY) AddBorder(double minX, double minY, double maxX, double maxY)
		{
			var newMinXWithBorder = minX - _borderWidth;
			var newMinYWithBorder = minY - _borderWidth;
			var newMaxXWithBorder = maxX + _borderWidth;
			var newMaxYWithBorder = maxY + _borderWidth;

			return (newMinXWithBorder, newMinYWithBorder, newMaxXWithBorder, newMaxYWithBorder);
		}

		private (double minX, double minY, double maxX, double maxY) ApplyScale(double minX, double minY, double maxX, double maxY, double scale)
		{
			// Example: scale 1000 gives 0.28 per unit of width, so a width of 800 yields a half
			// extent of 0.28 * 800 / 2 = 112 on each side of the center.
			var distance = scale * 0.00028;
			var centerX = (maxX + minX) / 2;
			var centerY = (maxY + minY) / 2;
			var distanceX = distance * _width / 2;
			var distanceY = distance * _height / 2;

			return (centerX - distanceX, centerY - distanceY, centerX + distanceX, centerY + distanceY);
		}

		/// <summary>
		/// Takes and returns (maxX, minX, maxY, minY), not min-first, so the caller's
		/// deconstruction must keep this order.
		/// </summary>
		private (double maxX, double minX, double maxY, double minY) EqualizeHeightToWidthRatioOfBBoxAndWindow(double maxX, double minX, double maxY, double minY)
		{
			var width = maxX - minX;
			var height = maxY - minY;
			var boundingBoxRatio = height / width;

			var windowRatio = _height / _width;
			// A zero-size box, such as a point with zero border, gives 0/0 = NaN. Both comparisons
			// are then false and the box stays unchanged.
			if(windowRatio < boundingBoxRatio)
			{
				// Example: window height 400 and width 800 give a ratio of 0.5. A 100 x 100 box
				// has ratio 1, so delta = (100 / 0.5 - 100) / 2 = 50 and the width grows to 200.
				var delta = (height / windowRatio - width) / 2;
				minX = minX - delta;
				maxX = maxX + delta;
			}
			else if(windowRatio > boundingBoxRatio)
			{
				var delta = (width * windowRatio - height) / 2;
				minY = minY - delta;
				maxY = maxY + delta;
			}

			return (maxX, minX, maxY, minY);
		}

		private static string BuildParameterString(double minX, double minY, double maxX, double maxY)
		{
			// InvariantCulture keeps '.' as the decimal mark, so ',' stays the only separator.
			return string.Join(",", new[]
				{
					minX.ToString(CultureInfo.InvariantCulture),
					minY.ToString(CultureInfo.InvariantCulture),
					maxX.ToString(CultureInfo.InvariantCulture),
					maxY.ToString(CultureInfo.InvariantCulture)
				}
			);
		}
	}
}
