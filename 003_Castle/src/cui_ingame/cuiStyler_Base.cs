/*
 * Holds the shared state of a styler: the window it styles, a name, and caches of the last size
 * and positions seen on that window. Assigning Target detaches from the old window, subscribes to
 * the new window's manager-change event, applies once and registers the styler with the window;
 * each later manager change applies again. apply here only logs, and subclasses override it to do
 * the layout work. Serialization writes the styler's name, type and attribute pairs, and reading
 * attributes back can resolve the target window by name or by path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Utilities;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiStyler_Base : cuiStyler, cuiStylerSerializable
	{
		protected cuiWindow target = null;
		protected cuiWindow stylerLatch = null;
		protected string name = String.Empty;
		/// <summary>
		/// Last values seen by the target event handlers; they start at (0, 0), so a first event
		/// reporting zero is ignored.
		/// </summary>
		private Vector2i sizeTargetCache = new Vector2i(0, 0);
		private Vector2i screenPosTargetCache = new Vector2i(0, 0);
		private Vector2i posTargetCache = new Vector2i(0, 0);
		/// <summary>
		/// Set by subclasses while apply runs so nested apply calls return early.
		/// </summary>
		protected bool preventFallacy = false;

		protected cuiStyler_Base()
		{

		}
		protected cuiStyler_Base(cuiStyler_Base copy)
		{

		}
		public virtual void destroy()
		{
			remove();
		}
		public virtual cuiWindow Target
		{
			get
			{
				return target;
			}
			set
			{
				// Assigning the same window does nothing; assigning null only detaches from the
				// current one.
				if (value != target)
				{
					// remove from old window and target
					if (target != null)
					{
						removeTargetEvents(target);
						target.removeStyler(this);
						target = null;
					}

					if (value != null)
					{
						addTargetEvents(value);
						// target is set before autoApply so apply sees the new window, and the
						// styler is registered with the window only after that first apply.
						target = value;
						autoApply();

						target.addStyler(this);
					}
				}

			}
		}
		
		public cuiWindow StylerLatch
		{
			get
			{
				return Target;
			}
		}
		
		public virtual void remove()
		{
			this.Target = null;
		}

		protected virtual void removeTargetEvents(cuiWindow win)
		{
			// The handler is the same method that was added, so delegate equality lets the -= here
			// undo the += in addTargetEvents.
			win.OnWindowManagerChange -= new Defines.BasicObjectDelegate(HandleWinOnWindowManagerChange);
		}
		protected virtual void addTargetEvents(cuiWindow win)
		{
			win.OnWindowManagerChange += new Defines.BasicObjectDelegate(HandleWinOnWindowManagerChange);
		}

		protected virtual void HandleWinOnWindowManagerChange(cuiManagedObject sender)
		{
			autoApply();
		}

		/// <summary>
		/// Each handler reapplies only when the reported value differs from its cache, so repeated
		/// events with the same value do no work.
		/// </summary>
		protected virtual void targetEventSize(cuiWindow sender)
		{
			if (sender.Size == sizeTargetCache)
			{
				return;
			}
			else
			{
				sizeTargetCache = sender.Size;
				this.apply();
			}
		}
		protected virtual void targetEventScreenPos(cuiWindow sender)
		{
			if (sender.ScreenPos == screenPosTargetCache)
			{
				return;
			}
			else
			{
				screenPosTargetCache = sender.ScreenPos;
				this.apply();
			}
		}
		protected void targetEventPos(cuiWindow sender)
		{
			if (sender.Pos == posTargetCache)
			{
				return;
			}
			else
			{
				posTargetCache = sender.Pos;

				if (Target != null) DebugLight.log(this.GetType().ToString() + " targetEventPos " + Target.getPathToParent(null));

				this.apply();
			}
		}
		protected virtual void autoApply()
		{
			this.apply();
		}
		public virtual void apply()
		{
			if (Target != null) DebugLight.log(this.GetType().ToString() + " apply to target " + Target.getPathToParent(null));
		}
		/// <summary>
		/// Throws unless the given window is the target or one of its ancestors; the data returned
		/// is that given window's own data, not the target's.
		/// </summary>
		public virtual cuiWindowDataType calcAppliedWindowData(cuiWindow ancestorOfTarget)
		{
			if (Target != null)
			{
				if (!Target.isDescendantOf(ancestorOfTarget) && Target != ancestorOfTarget)
				{
					throw new Exception("cuiStyler_Base.calcAppliedWindowData: ancestorOfTarget is NOT ancestor of Target Window");
				}
				else
				{
					return ancestorOfTarget.getWindowData();
				}
			} else
			{
				throw new Exception("cuiStyler_Base.calcAppliedWindowData: Target == NULL");
			}
		}

		public String Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
		public virtual cuiStyler copy()
		{
			return new cuiStyler_Base(this);
		}
		public virtual Type getUnityType()
		{
			return this.GetType();
		}
		public cuiStylerDataType getSerialData()
		{
			cuiStylerDataType data = new cuiStylerDataType();

			data.name = this.Name;
			String remDefNameSpace = "Castle.";
			data.type = this.getUnityType().ToString().TrimStart(remDefNameSpace.ToCharArray());

			data.attributes = this.getSerialAttributes();

			return data;
		}
		/// <summary>
		/// The current Target is passed as the window that names and paths are resolved against.
		/// </summary>
		public void mergeSerialData(cuiStylerDataType wdt)
		{
			this.setSerialAttributes(wdt.attributes, Target);
		}
		public virtual List<cuiAttributePair> getSerialAttributes()
		{
			List<cuiAttributePair> ret = new List<cuiAttributePair>();

			if (Target != null)
			{
				// Only a marker is written here, not the window's name.
				ret.Add(new cuiAttributePair("Target", "."));
			}

			return ret;
		}
		public virtual void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			for (int i = 0; i < attrList.Count; i++)
			{
				switch (attrList[i].Key)
				{
					// With no relativeTo, names and paths are looked up from the top window of the
					// Unity window manager; if neither exists, Target stays unchanged.
					case "TargetPath":
						if (relativeTo != null)
						{
							this.Target = relativeTo.getWindowByPath((WindowPath)attrList[i].Value, false, false);
						}
						else
						{
							if (cuiWindowManager_Unity.get() != null && cuiWindowManager_Unity.get().getTopWindow() != null)
							{
								this.Target = cuiWindowManager_Unity.get().getTopWindow().getWindowByPath((WindowPath)attrList[i].Value, false, false);
							}
						}
						break;
					case "Target":
						if (relativeTo != null)
						{
							this.Target = relativeTo.getWindowByName((string)attrList[i].Value);
						}
						else
						{
							if (cuiWindowManager_Unity.get() != null && cuiWindowManager_Unity.get().getTopWindow() != null)
							{
								this.Target = cuiWindowManager_Unity.get().getTopWindow().getWindowByName((string)attrList[i].Value);
							}
						}
						break;
				}
			}
		}
	}

}
