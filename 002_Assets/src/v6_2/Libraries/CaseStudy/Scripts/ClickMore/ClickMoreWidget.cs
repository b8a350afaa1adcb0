using System.Collections.Generic;
using System.Xml.Serialization;

namespace CyleTia
{
	/// <summary>
	/// Reveals the parts of a page stage by stage: each stage opens when one of its show events fires
	/// (a "click for more" button). The widget is done once every stage has been opened.
	/// </summary>
	[XmlType("CyleTia.ClickMoreWidget")]
	public class ClickMoreWidget : Widget
	{
		[XmlArray("Stages")]
		[XmlArrayItem("Stage", typeof(ClickMoreStage))]
		public List<ClickMoreStage> Stages = new List<ClickMoreStage>();

		public ClickMoreWidget()
		{
		}

		[XmlIgnore]
		public override UnitModel Unit
		{
			get { return base.Unit; }
			set
			{
				base.Unit = value;
				for (int i = 0; i < Stages.Count; i++)
					Stages[i].Widget = this;
			}
		}

		public override void start()
		{
			base.start();
			for (int i = 0; i < Stages.Count; i++)
			{
				Stages[i].Widget = this;
				Stages[i].OnOpen -= handleStageOpen;
				Stages[i].OnOpen += handleStageOpen;
				Stages[i].start();
			}
		}

		public override void end()
		{
			base.end();
			for (int i = 0; i < Stages.Count; i++)
			{
				Stages[i].OnOpen -= handleStageOpen;
				Stages[i].end();
			}
		}

		void handleStageOpen(ClickMoreStage stage)
		{
			for (int i = 0; i < Stages.Count; i++)
			{
				if (!Stages[i].IsOpen)
					return;
			}
			Done.fire(this);
		}
	}
}
