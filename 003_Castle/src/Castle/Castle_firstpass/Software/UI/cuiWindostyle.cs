/*
 * Declares stylers that target a window and can be serialized. A styler reports its Unity type,
 * gives and merges cuiStylerDataType data, and reads and writes attribute pairs. It can be
 * applied, copied and destroyed. A latch holds stylers, checks whether it has one, and finds them
 * by name or by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Castle.Defines;
using Castle.Attributes;

namespace Castle {

	public interface cuiStylerSerializable {
		Type getUnityType();

		cuiStylerDataType getSerialData();

		List<cuiAttributePair> getSerialAttributes();

		void mergeSerialData(cuiStylerDataType wdt);

		/// <summary>
		/// relativeTo defaults to null when the caller does not pass a window.
		/// </summary>
		void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null);
	}

	public interface cuiStyler : cuiStylerSerializable {
		void destroy();

		cuiWindow Target { get; set; }

		cuiWindow StylerLatch { get; }  //the latch this object is sitting in
		
		void apply();
	
		/**
		 * This function with disrupt any animations on this window
		 */
		cuiWindowDataType calcAppliedWindowData(cuiWindow ancestorOfTarget);

		cuiStyler copy();

        string Name { get; set; }
	}
	
	public interface cuiStylerLatchInterface {
		void addStyler(cuiStyler styler);
	
		void removeStyler(cuiStyler styler);

		bool hasStyler(cuiStyler styler);

        cuiStyler getStylerByName(string name);
		
		cuiStyler getStylerByType(Type type);
		
		T getStylerByType<T>();
		
		List<T> getStylersByType<T>();
	}
}
