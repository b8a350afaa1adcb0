using static Castle.Defines;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    /// <summary>
    /// this one is a bit difficult to navigate.  cuiAnchoredWindow is effectively a
    /// replacement for cuiWindow and should have all the events that cuiWindow has
    /// even if it is not necessarily inheritable from cuiWindow.  I could not have
    /// iWindow inherit iAnchoredWindow because some of the methods (getWindow()) would
    /// have two implementations for two different types.  This is probably poor coding
    /// practice, but if you stop to think about what the reasoning is here it does make
    /// sense.
    /// </summary>
	public interface cuiAnchoredWindow {
		event BasicWindowDelegate OnParentEvent;
		event BasicWindowDelegate OnSizeEvent;
		event BasicWindowDelegate OnPosEvent;
	    event BasicWindowDelegate OnScreenPosEvent;
		event BasicWindowDelegate OnRotEvent;
		event OnWindowShow OnShowEvent;
		event BasicWindowDelegate OnWindowOrderChange;
		event OnWindowUpdate OnUpdateEvent;
		event BasicObjectDelegate OnNameEvent;
        event OnWindowFocus onWindowFocus;
        event BasicObjectDelegate OnWindowManagerChange;

        Castle.Generics.ObservableEvent<cuiWindow, bool> onWindowShowEvent { get; set; }

        cuiWindowManager WindowManager { get; set; }

		cuiAnchoredWindow Parent { get; }
		string Name { get; }
        Vector2i getScreenPos();
		Vector2i Pos { get; }
		Vector2i Size { get; }
		bool Show { get; }
		
		bool WindowShow { get; }
		cuiWindowAnchor Anchor { get; }
		cuiWindow getWindow();

        bool isBackground(cuiWindow window);

	}

    public interface cuiAnchoredGameObjectWindow : cuiAnchoredWindow {
        event GameObjectWindowDelegate OnObjectChange;
        event AlignmentDelegate OnAlignmentChange;
        event BasicWindowDelegate OnCompressZChange;

        UnityEngine.GameObject UnityGameObject { get; set; }
        AlignmentHorizontal AlignHorz { get; set; }
        AlignmentVertical AlignVert { get; set; }
        bool CompressZAxis { get; set; }
        bool EnablePrefabTransform { get; set; }
    }

    public interface cuiAnchoredTexturedWindow : cuiAnchoredWindow {
        event OnWindowUpdate OnChangeTexture;
        event BasicWindowDelegate OnAlphaBlend;

        UnityEngine.Texture getTexture();
        bool getFlipVertical();
        bool getFlipHorizontal();
        string TexturePath { get; }
        float AlphaBlend { get; set; }
        bool EnableAlpha { get; }
    }

    public interface cuiAnchoredAnimatedTexturedWindow : cuiAnchoredTexturedWindow, cuiAnchoredWindow {

        event OnLoopStateChangeDelegate OnLoopStateChange;

        Castle.Generics.ObservableEvent <AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange {
            get;
            set;
        }

        Castle.Generics.ObservableEvent<AnimationController, string> OnStop { get; set; }

        string ResourcePath{ get; set; }

        cuiAnimatedTexturedWindow.AnimationState State { get; }

        bool Loop { get; }
    }

    public interface cuiAnchoredScrollingWindow : cuiAnchoredWindow {
        event BasicWindowDelegate onScrollSizeChange;

        Vector2i ScrollSize { get; }

        Castle.Generics.ObservableEvent<cuiScrollingWindow> onScrollPosChange { get; set; }

        Vector2i ScrollPos { get; }
    }

    public interface cuiAnchoredTextWindow : cuiAnchoredWindow {
        event SetDtTextDelegate onSetText;
        event SetDtFontDelegate onSetFont;
        event BasicWindowDelegate onCursorPositionChange;
        event OnWindowShow onCursorShowChange;

        dtTextInterface Text { get; }

        Castle.Generics.ObservableEvent<string> onValueChange { get; set; }

        string DrawValue { get; }

        dtFontInterface Font { get; }

        int CursorPosition { get; }

        bool ShowCursor { get; }

        bool DebugBorder { get; }

        bool Multiline { get; }

        void sendNewRequiredHeight();
    }
}
