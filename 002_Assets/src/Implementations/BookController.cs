/*
 * Unity component that runs a book reader. Start sizes the viewport around the menu bar and
 * registers custom UI factories by reflection. It then loads text sources and the current book,
 * builds the login, contents, page and menu bar views, and shows either login or contents.
 * Navigation goes through the gotoPage overloads, which swap the shown page and destroy the old
 * page's window. Login goes through the connection's authentication callback. Quitting goes
 * through startToQuit, which disposes everything and sets tryQuit so that OnApplicationQuit lets
 * the quit finish.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Utilities;
using System.IO;
using System.Collections.Generic;
using System;
using System.Reflection;



namespace CyleTia.Book
{
	public class BookController : MonoBehaviour
	{

		public const string PageURL_Prefix = "page://";
		public const string HttpURL_Prefix = "http://";
		public const string HttpsURL_Prefix = "https://";

		public cuiWindowManagerMulti_Unity3DOrtho mgr;
		public CastleSetup sable;
		public int StartPage = 0;

		private cuiTexturedWindow tocBackground;
		private BookView bookview;
		private TOCView tocView;
		private MenuBarView menuView;
		private LaunchView launchView;
		private cmWebConnection_SableAPI_v2 connection;
		private bool tryQuit = false;
		private int waitToQuit = 0;

        public bool runAuth = true;

        /// <summary>
        /// Holds every live instance; entries are added in Start and removed in OnDestroy.
        /// </summary>
        public static List<BookController> inst = new List<BookController>();
        
		public static string getBookXMLResourcePath()
		{
			return "Configs/book";
		}

		public static string getBookXSDPath() {
			return Path.Combine(Application.dataPath,"BookEditor/Configs/Schemas/book.xsd");
		}

		public static string getBookGuidelinesPath() {
			return Path.Combine(Application.dataPath,"BookEditor/Configs/Guidelines/bookGuidelines.xml");
		}

		private static Book currentBook = null;
		public static Book CurrentBook
		{
			get
			{
				// Loaded lazily from the project's modules. If several modules are book modules,
				// each one is deserialized and the last one wins. If none is, the result stays
				// null and the next read scans again.
				if (currentBook == null)
				{
					foreach (var module in EditorProjectController.CurrentProject.Module)
					{
						if (module.Type == Module.ModuleType.BookModule)
						{
							currentBook = cauSerializer.deserializeFromResources<Book>(module.PathToModelXML);
							currentBook.init();
						}
					}
				}
				return currentBook;
			}
		}


		// Use this for initialization
		void Start ()
		{
            inst.Add(this);
			connection = (cmWebConnection_SableAPI_v2)sable.castleConnection;
			
			//minus menu bar
			mgr.Viewport.Resolution = new Vector2i(Screen.width,Screen.height);
			// 18 pixels are reserved at the top and bottom. For a 1080-pixel-high screen, the
			// region starts at y=18 and is 1044 high, and the centre y is 522.
			mgr.Viewport.ScreenSize = new Vector2i(Screen.width,Screen.height- 36);
			mgr.Viewport.ViewportRegion = new Regioni(0,18,Screen.width,Screen.height- 36);
			mgr.Viewport.CastleSpaceCenter =new Vector2i((int)(mgr.Viewport.ViewportRegion.Size.x * 0.5f),(int)(mgr.Viewport.ViewportRegion.Size.y  * 0.5f));
			
			Debug.Log("Loading: " + getBookXMLResourcePath());

			// The reflection scan runs before CurrentBook is first read a few lines below, which
			// is when the book is deserialized.
			detectCustomUIClasses();


			dtManager.loadSourceFromResource("BookEditor/Resources/Data/defaultPageText.xml");
			dtManager.loadSourceFromResource("Libraries/MenuBar/Resources/Layouts/LayoutPaths.xml");
			
			Debug.Log("Loading: " + CurrentBook.Name);

			launchView = new SimpleLoginView();
			launchView.onLoginRequest += login;
			launchView.onAccountCreateRequest += launchBrowser;

			tocBackground = cuiTexturedWindow.makeTexturedWindow(null);
			tocBackground.RelativeSize = new Vector2f(1,1);

			tocView = new TOC_ProgressBarView(TOC_ProgressBarView.generateSectionList(CurrentBook));
			tocView.onChangeChapter += tocChangeChapters;
			tocView.onChangePage += tocPickPage;
			// An empty book leaves no chapter open in the contents view.
			if(CurrentBook.Chapters.Count > 0) tocView.openChapter(CurrentBook.Chapters[0]);
			
			bookview = new SimpleBookView();
			bookview.onNextPageTurn += requestNextPage;
			bookview.onPreviousPageTurn += requestPrevPage;
			
			menuView = new SimpleMenuBarView_Desktop();
			menuView.ContextButton = MenuBarView_ContextButton.NONE;
			menuView.RequestQuit += menuRequestQuit;
			menuView.RequestTOC += menuRequestTOC;
			menuView.RequestBack += menuRequestBack;
			
			mgr.addTopWindow(launchView.TopWindow);
			mgr.addTopWindow(bookview.TopWindow);
			mgr.addTopWindow(tocView.TopWindow);
			mgr.addTopWindow(menuView.TopWindow);
			
			// This is a static event, so the handler is removed in OnDestroy; otherwise the event
			// would keep calling into a destroyed component.
			cuiTextControl.onAllAnchorPick += listenForAnchor;

			// With runAuth off, the login view is skipped and the contents view opens directly.
			if (runAuth) openLaunchView(); else openTOCView();
			
		}
		
		void menuRequestBack (MenuBarView sender)
		{
			openPageView();
		}

		void menuRequestTOC (MenuBarView sender)
		{
			openTOCView();
			// The Back button returns to the page view through menuRequestBack.
			menuView.ContextButton = MenuBarView_ContextButton.BACK;
			
			tocView.openChapter(bookview.CurrentPage.Chapter);
			tocView.focusPage(bookview.CurrentPage);
		}

		void menuRequestQuit (MenuBarView sender)
		{
			startToQuit();
		}
		
		/// <summary>
		/// The shown page is cleared before the book and the views are disposed. tryQuit is set
		/// before Application.Quit so that OnApplicationQuit does not cancel the quit a second
		/// time.
		/// </summary>
		void startToQuit() {
			bookview.CurrentPage = null;
			currentBook.Dispose();
			bookview.Dispose();
			tocView.Dispose();
			menuView.Dispose();
			launchView.Dispose();
			currentBook = null;
			connection = null;

			mgr.destroyAllWindows();

			GC.Collect();

			tryQuit = true;
			Application.Quit();
		}

		void OnDestroy() {
            inst.Remove(this);
			cuiTextControl.onAllAnchorPick -= listenForAnchor;
		}

		public void OnApplicationQuit()
		{
			// A quit that starts elsewhere is cancelled once and routed through startToQuit, which
			// then quits again with tryQuit set.
			if (!tryQuit) {
				Application.CancelQuit(); 
				startToQuit();
			}
		}

		void tocChangeChapters (TOCView sender, int chapterNum)
		{
			// An index past the chapter count, or a chapter with no pages, clears the preview.
			// Otherwise the chapter's Page is preferred, falling back to its first page.
			if(chapterNum < CurrentBook.Chapters.Count && CurrentBook.Chapters[chapterNum].Pages.Count > 0) {
				if(CurrentBook.Chapters[chapterNum].Page != null) {
					sender.Content = CurrentBook.Chapters[chapterNum].Page.TopWindow;
				} else {
					sender.Content = CurrentBook.Chapters[chapterNum].Pages[0].TopWindow;
				}
			} else {
				sender.Content = null;
			}
		}
		void tocPickPage (TOCView sender, int chapterNum, int pageNum)
		{
			gotoPage(chapterNum,pageNum);
			openPageView();
		}
		
		void openLaunchView ()
		{
			tocView.TopWindow.Show = false;
			bookview.TopWindow.Show = false;
			launchView.TopWindow.Show = true;
			menuView.AutoHide = false;
			menuView.ContextButton = MenuBarView_ContextButton.NONE;
			
		}

		void openPageView ()
		{
			tocView.TopWindow.Show = false;
			bookview.TopWindow.Show = true;
			launchView.TopWindow.Show = false;
			menuView.AutoHide = true;
			menuView.ContextButton = MenuBarView_ContextButton.TOC;
		}
		
		void openTOCView ()
		{
			bookview.TopWindow.Show = false;
			tocView.TopWindow.Show = true;
			launchView.TopWindow.Show = false;
			menuView.AutoHide = false;
			menuView.show();
		}
		
		void requestNextPage (BookView sender)
		{
			// Uses the book-wide page number. At either end tryGetPage finds nothing, so, for
			// example, asking for the previous page on the first page does nothing.
			gotoPage(sender.CurrentPage.PageNumber+1);
		}
		
		void requestPrevPage (BookView sender)
		{
			gotoPage(sender.CurrentPage.PageNumber-1);
		}
		
		private void gotoPage(int chapterIndex, int pageIndex) {
			Page page = null;
			if (CurrentBook.tryGetPage(chapterIndex,pageIndex,out page))
			{
				gotoPage(page);
			}
		}
		
		private void gotoPage(int pageNumber) {
			Page page = null;
			if (CurrentBook.tryGetPage(pageNumber,out page))
			{
				gotoPage(page);
			}
		}
		
		/// <summary>
		/// The old page's window is destroyed only when a different page replaces it. The unused
		/// resources are then unloaded.
		/// </summary>
		private void gotoPage(Page page) {
			var oldPage = bookview.CurrentPage;
			bookview.CurrentPage = page;
			if (oldPage != null && oldPage != page)
			{
				oldPage.destroyTopWindow();
			}
			
			caResourcePool.unloadUnused();
		}
		
		private void listenForAnchor(cuiTextControl sender, int index, string phrase)
		{
			
			if (phrase.Contains(PageURL_Prefix))
			{
				var chars = phrase.Substring(PageURL_Prefix.Length);
				Page page = null;
				if (CurrentBook.tryGetPage(chars,out page))
				{
					openPageView();
					gotoPage(page);
				}
			}

			Debug.Log("phrase:"+phrase);

			// Web links are opened outside the application. A phrase is checked for both kinds, so
			// a single pick can trigger both.
			if (phrase.Contains(HttpURL_Prefix) || phrase.Contains(HttpsURL_Prefix))
			{
				Debug.Log("hit http:"+phrase);
				Application.OpenURL(phrase);
			}
			
		}
		
		#region "Login"
		void login(LaunchView view, string user, string pass)
		{
			// Removing the handler before adding it keeps repeated login attempts from registering
			// it more than once; removing a handler that is not attached does nothing.
			connection.onAuthentication -= authenticationHandler;
			connection.onAuthentication += authenticationHandler; 
			
			launchView.Message = "Attempting to Login...";
			// The fields stay disabled while the attempt runs and are re-enabled by every outcome
			// except VALIDATED.
			launchView.EnableLoginFields = false;
			connection.startAuthenication(user,pass);
		}
		
		void launchBrowser(LaunchView view) {
			Application.OpenURL(connection.ForgotPasswordURL);
		}
		
		private void authenticationHandler(cmWebConnectionInterface sender, cmWebConnectionState state)
		{
			Debug.Log("returned login "+state.ToString());
			if (state == cmWebConnectionState.VALIDATED) 
			{
				launchView.Message = "Successful Login";
				openTOCView();
			}
			else if(state == cmWebConnectionState.INVALIDATED) 
			{
				launchView.EnableLoginFields = true;
				// The message carries an anchor whose value is the forgot-password URL. Picking it
				// reaches listenForAnchor, which opens it if it contains an http or https prefix.
				launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\""+connection.ForgotPasswordURL+"\">Forget your password?</a></color></b></u>";
			}
			else if(state == cmWebConnectionState.NOT_CONNECTED)
			{
				launchView.EnableLoginFields = true;
				launchView.Message = "Connection Error: "+connection.LastError;
			}
			else 
			{
				launchView.EnableLoginFields = true;
				launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\""+connection.ForgotPasswordURL+"\">Forget your password?</a></color></b></u>";
			}
			Debug.Log("returned login DONE");
		}
		
		#endregion

		#region Serialization Handling
		/// <summary>
		/// Scans every type in the executing assembly. It calls a public static, parameterless
		/// registerFactoryMethod on each type that declares such a method.
		/// </summary>
		public void detectCustomUIClasses() {
			Assembly __assembly = Assembly.GetExecutingAssembly();
			
			foreach (System.Reflection.Module module in __assembly.GetModules())
			{
				foreach (System.Type type in module.GetTypes())
				{
					if (type.GetMethod("registerFactoryMethod") != null)
					{
						type.InvokeMember(
							"registerFactoryMethod",
							BindingFlags.InvokeMethod | BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public,
							null,null,null
						);
					}
				}
			}

		}
#endregion
	}
}
