/*
 * Parses a Pixabay image search JSON response into an ImageResponse and turns each hit into a grid
 * cell that lists its downloadable variants. The base class is built either from the raw response
 * text or from ready cell data, in each case with a salt. ParseResponse builds the typed response,
 * and ConvertToCellData maps that response to cells.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using MiniJSON;
using Torsatra.JsonApi;
using Torsatra.Pixabay;
using UnityEngine;

namespace Torsatra.Pixabay
{
    public class SearchImageResult : BaseSearchResult
    {
        public SearchImageResult([NotNull] string searchResponse, uint salt) : base(searchResponse, salt)
        {
        }

        public SearchImageResult([NotNull] IEnumerable<ICellData> searchResult, uint salt) : base(searchResult, salt)
        {
        }

        protected override object ParseResponse([NotNull] string result)
        {
            var resultValue = new ImageResponse();
            var responseData = (Dictionary<string, object>)Json.Deserialize(result);

            // Text that doesn't deserialize to an object throws, with the raw response as the
            // message.
            if (responseData == null)
            {
                throw new Exception(result);
            }

            JsonApi.JsonApi.ParseAttributes(responseData, resultValue, typeof(ImageResponse));

            // Parsing takes two passes: the first fills the top-level fields and leaves Hits as
            // raw dictionaries, then each of those is parsed into its own ImageHit and appended to
            // HitValues in response order.
            foreach (var rawHit in resultValue.Hits)
            {
                var hit = new ImageResponse.ImageHit();
                JsonApi.JsonApi.ParseAttributes((Dictionary<string, object>)rawHit, hit, typeof(ImageResponse.ImageHit));

                resultValue.HitValues.Add(hit);
            }

            return resultValue;
        }

        protected override IEnumerable<ICellData> ConvertToCellData([NotNull] object response)
        {
            var imageResponse = response as ImageResponse;

            if (imageResponse == null)
            {
                // Anything other than an ImageResponse yields null, not an empty list.
                return null;
            }

            var list = new List<ICellData>();

            foreach (var hit in imageResponse.HitValues)
            {
                var data = new CellData(hit.Id, hit.PreviewUrl, hit.PreviewWidth, hit.PreviewHeight);
                list.Add(data);

                // Each non-empty URL adds one download option, in the fixed order Web, Large, Full
                // HD, Original, Vector; a hit with WebFormatWidth 640 and WebFormatHeight 426 gets
                // the label "Web (640x426)".
                if (!string.IsNullOrEmpty(hit.WebFormatUrl))
                {
                    data.DownloadData.Add(new DownloadData($"Web ({hit.WebFormatWidth}x{hit.WebFormatHeight})", hit.WebFormatUrl, hit.WebFormatWidth, hit.WebFormatHeight));
                }

                if (!string.IsNullOrEmpty(hit.LargeImageUrl))
                {
                    data.DownloadData.Add(new DownloadData("Large (1280px)", hit.LargeImageUrl, 0, 0));
                }

                if (!string.IsNullOrEmpty(hit.FullHdUrl))
                {
                    data.DownloadData.Add(new DownloadData("Full HD (1920px)", hit.FullHdUrl, 0, 0));
                }

                if (!string.IsNullOrEmpty(hit.ImageUrl))
                {
                    data.DownloadData.Add(new DownloadData($"Original ({hit.ImageWidth}x{hit.ImageHeight})", hit.ImageUrl, hit.ImageWidth, hit.ImageHeight));
                }

                if (!string.IsNullOrEmpty(hit.VectorUrl))
                {
                    data.DownloadData.Add(new DownloadData("Vector", hit.VectorUrl, 0, 0));
                }
            }

            return list;
        }
    }
}
