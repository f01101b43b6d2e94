/*
 * Stacks map layer images and a foreground image into one picture, then encodes it in the
 * requested format inside a Result. The first non-null image becomes the canvas, and each later
 * one is drawn over it at the top-left corner, so later entries cover earlier ones. If an image
 * cannot be decoded or drawn, the merge stops and returns an error result, and that image's bytes
 * are logged as UTF-8 text.
 */
using Garrolor.CH.Utils.Result;
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map
{
	public class ImageService
	{
		private static readonly ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static Result<byte[]> MergeImagesAndConvert(byte[] foregroundContent, List<byte[]> layerContents, ImageFormat imageFormat)
		{
			// Reverses the caller's list in place and appends the foreground, so [A, B, C] becomes
			// [C, B, A, foreground]. C becomes the bottom layer and the foreground is drawn last,
			// on top.
			layerContents.Reverse();
			layerContents.Add(foregroundContent);

			Image mergedImage = null;

			foreach (var content in layerContents)
			{
				if (content != null)
				{
					try
					{
						if (mergedImage == null)
						{
							// the image reads its stream for as long as it lives: the stream is left open
							mergedImage = Image.FromStream(new MemoryStream(content));
						}
						else
						{
							using (var otherLayerContentStream = new MemoryStream(content))
							using (var otherLayerContentImage = Image.FromStream(otherLayerContentStream))
							using (var layerGraphics = Graphics.FromImage(mergedImage))
							{
								layerGraphics.DrawImage(otherLayerContentImage, new Point(0, 0));
							}
						}
					}
					catch (Exception ex)
					{
						string contentText = System.Text.Encoding.UTF8.GetString(content);
						Log.Error("WMS request error: " + contentText, ex);
						mergedImage?.Dispose();
						return Result<byte[]>.FromError("WMS request error");
					}
				}
			}

			if (mergedImage == null)
			{
				return Result<byte[]>.FromError("Merged image is null");
			}
			else
			{
				using (mergedImage)
				using (var mergedImageStream = new MemoryStream())
				{
					mergedImage.Save(mergedImageStream, imageFormat);
					return Result<byte[]>.FromValue(mergedImageStream.ToArray());
				}
			}
		}
	}
}
