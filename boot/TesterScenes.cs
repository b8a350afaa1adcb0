using System.IO;
using Castle;
using UnityEngine;

namespace Boot
{
	// The page-tester scenes of the editor: CasePageTester (casetester) and GuidePageTester (guidetester) on the
	// single-window manager, with the Inspector's Section and Page. Each opens that page of the first case (guide)
	// module of the project, starts its blocks, and has Save / Load buttons at the top (x 200 and 300, y 0, 100x25)
	// that write and read the module XML in the Temp folder of the project (<dataPath>/../Temp).
	public static class TesterScenes
	{
		public const int Section = 1;
		public const int Page = 0;

		// The editor runs in the project folder, where the modules' PathToModelXML (read as files) lead: the folder of
		// the Assets (002_Assets/src). Its Temp folder is there beside the Assets.
		static void Project()
		{
			foreach (string root in Host.ResourceRoots)
			{
				string assets = Path.Combine(root, "src");
				if (Path.GetFileName(root) == "002_Assets" && Directory.Exists(assets))
					Directory.SetCurrentDirectory(assets);
			}
			Directory.CreateDirectory(Path.Combine(Application.dataPath, "..", "Temp"));
		}

		public static void Case(cuiWindowManager_Unity mgr)
		{
			Project();
			CasePageTester tester = new GameObject("CasePageTester").AddComponent<CasePageTester>();
			tester.mgr = mgr;
			tester.Section = Section;
			tester.Page = Page;
		}

		public static void Guide(cuiWindowManager_Unity mgr)
		{
			Project();
			GuidePageTester tester = new GameObject("GuidePageTester").AddComponent<GuidePageTester>();
			tester.mgr = mgr;
			tester.Section = Section;
			tester.Page = Page;
		}
	}
}
