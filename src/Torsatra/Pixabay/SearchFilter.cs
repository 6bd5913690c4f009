/*
 * Holds the filter settings shared by all search kinds; each subclass decides how to copy itself
 * and which query keys the settings become.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Torsatra.Pixabay {
	public abstract class SearchFilter : ICloneable, IDictionarable<string, string> {
		protected SearchFilter() { }

		public string Language { get; set; }
		public string Category { get; set; }

		public int MinimalWidth { get; set; }
		public int MinimalHeight { get; set; }

		public bool EditorsChoice { get; set; }
		public bool IsSafeSearch { get; set; }

		public string SortOrder { get; set; }

		public abstract object Clone();
		public abstract IDictionary<string, string> ToDictionary();
	}
}
