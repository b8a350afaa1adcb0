/*
 * Serializable action that drives the shared background music stack. apply and applyImmediate push
 * this action's Music unless it is already on top, matched by UID, then play, pause or stop the
 * top track according to ApplyState. undo pops only when the top is still this Music, so undoing
 * after another track was pushed leaves the stack alone. Apart from the log line in apply, the two
 * apply methods run the same steps.
 */
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using Castle.SableAPIv2;

namespace CyleTia.Actions {
  [XmlTypeAttribute("CyleTia.Actions.BackgroundMusicAction")]
  public class BackgroundMusicAction : Action_Base {

    [XmlIgnore]
    public override ObjectPath TargetPath
    {
      get
      {
        return base.TargetPath;
      }
      set
      {
        base.TargetPath = value;
      }
    }

    /// <summary>
    /// Play, Pause and Stop are the only states acted on; any other value leaves the newly pushed
    /// track unstarted, because push pauses before adding it.
    /// </summary>
    public Castle.Utilities.casSound.SoundState ApplyState;

    public BackgroundMusicModel Music = new BackgroundMusicModel();

    public override void undo() {
      // Compared by UID, not by reference, so a different model instance with the same UID counts
      // as already on top.
      if (BackgroundMusicController.peek() != null && BackgroundMusicController.peek().UID == Music.UID) {
        BackgroundMusicController.pop();
      }
    }
    
    public override void apply() {
      
      Debug.Log("<color=brown>BackgroundMusicAction: " + Name + " apply() </color>");

      // Pushing only when the top differs keeps repeated applies of the same action from stacking
      // duplicate entries.
      if (BackgroundMusicController.peek() == null || BackgroundMusicController.peek().UID != Music.UID) {
        
        BackgroundMusicController.push(this.Music);
      }
      if (this.ApplyState == Castle.Utilities.casSound.SoundState.Play) {
        BackgroundMusicController.play();
      } else if (this.ApplyState == Castle.Utilities.casSound.SoundState.Pause) {
        BackgroundMusicController.pause();
      } else if (this.ApplyState == Castle.Utilities.casSound.SoundState.Stop) {
        BackgroundMusicController.stop();
      }
    }

    public override void applyImmediate() {
      if (BackgroundMusicController.peek() == null || BackgroundMusicController.peek().UID != Music.UID) {
       
        BackgroundMusicController.push(this.Music);
      }
      if (this.ApplyState == Castle.Utilities.casSound.SoundState.Play) {
        BackgroundMusicController.play();
      } else if (this.ApplyState == Castle.Utilities.casSound.SoundState.Pause) {
        BackgroundMusicController.pause();
      } else if (this.ApplyState == Castle.Utilities.casSound.SoundState.Stop) {
        BackgroundMusicController.stop();
      }
    }
  }

  }
