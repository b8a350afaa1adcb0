using System;
using System.IO;
using Castle;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class ProbeSummary : CaseSummaryModel
	{
		public int depth;
		protected override void loadUI()
		{
			if (depth++ > 2) throw new Exception("recursion; layout loaded: " + IsLoaded);
			base.loadUI();
		}
	}

	[Collection("Host")]
	public class ZzC17Probe
	{
		ITestOutputHelper o;
		public ZzC17Probe(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Probe()
		{
			Host.Reset();
			cuiWindowManagerMulti_Unity3DOrtho mgr = new GameObject("Castle.Instance").AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			Host.RunFrames(2);
			CyleTia.LayoutModelBase lm = new CyleTia.LayoutModelBase();
			lm.LayoutPath = "BookEditor/Resources/Layouts/CasePages/CaseSummary.xml";
			lm.MainTextPath = "BookEditor/Resources/Data/CaseSummaryText.xml";
			lm.EtcTextPath = "BookEditor/Resources/Data/CaseEtcText.xml";
			lm.loadTopWindow();
			o.WriteLine("loaded: " + lm.IsLoaded);
			CaseSummaryModel m = new CaseSummaryModel();
			o.WriteLine("paths: " + m.LayoutPath + " | " + m.MainTextPath + " | " + m.EtcTextPath);
			ProbeSummary ps = new ProbeSummary();
			ps.LayoutPath = "BookEditor/Resources/Layouts/CasePages/CaseSummary.xml";
			ps.MainTextPath = "BookEditor/Resources/Data/CaseSummaryText.xml";
			ps.EtcTextPath = "BookEditor/Resources/Data/CaseEtcText.xml";
			try { o.WriteLine("ps top: " + ps.TopWindow); } catch (Exception e) { o.WriteLine(e.ToString()); }
			CyleTia.Case.Case c = Castle.Utilities.cauSerializer.deserializeFromResources<CyleTia.Case.Case>("BookEditor/Resources/Configs/case.xml");
			foreach (CyleTia.Case.Section sec in c.Sections)
				foreach (CyleTia.Case.Page p in sec.Pages)
					o.WriteLine("page " + p.UID + " " + p.GetType() + " [" + p.LayoutPath + "] [" + p.MainTextPath + "] locked " + p.locked);
			o.WriteLine(string.Join("\n", Host.GetLogLines()));
			Host.Reset();
		}
	}
}
