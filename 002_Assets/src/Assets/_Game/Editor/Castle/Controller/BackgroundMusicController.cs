/*
 * Static front end over a BackgroundMusicStack. peek, push, pop, play, pause and stop act only on
 * the track at the top of the stack, and do nothing while Stack is null. A track's Sound is
 * created the first time play, pause or stop reaches it, using the sound manager with its UID and
 * ResourcePath. push pauses the current top before adding the new one. pop stops the top, removes
 * it and resumes whatever is now beneath.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyleTia.Models;
using Castle;
using Castle.SableAPIv2;
using Castle.Utilities;

namespace CyleTia {
  public class BackgroundMusicController {
    protected BackgroundMusicController() { }
    private static BackgroundMusicController controller = null;
    /// <summary>
    /// Returns a lazily created instance, though the static members below never use it.
    /// </summary>
    public static BackgroundMusicController get() {
      if (controller == null) {
        controller = new BackgroundMusicController();
      }
      return controller;
    }
    public static BackgroundMusicStack Stack { get; set; }

    public static BackgroundMusicModel peek() {
      if (Stack != null) {
        return Stack.peek();
      }   
      return null;
    }

    public static void push(BackgroundMusicModel music) {
      // Pauses the outgoing top so it can be resumed when a later pop brings it back.
      pause();
      if (Stack != null && music != null) {
        Stack.push(music);
      }
      Debug.Log("push() " + music.ResourcePath);
    }
    
    public static BackgroundMusicModel pop() {
      
      BackgroundMusicModel ret = null;
      stop();
      if (Stack != null) {
         ret = Stack.pop();
      }
      // Resumes the new top after the removal; with an empty stack play does nothing.
      play();
      return ret;
    }
    
    public static void play() {

      if (Stack != null && Stack.peek() != null) {
        BackgroundMusicModel music = Stack.peek();
        if (music.Sound == null) {
          music.Sound = Castle.Utilities.casSound.makeSound(casSoundManager_Unity.getSoundManager(), music.UID, music.ResourcePath, "MUSIC");
          // Only play sets Loop, so a Sound first created by pause or stop does not loop until
          // play creates it.
          music.Sound.Loop = true;
        }
        music.Sound.play();
      }
    }

    public static void pause() {
      if (Stack != null && Stack.peek() != null) {
        BackgroundMusicModel music = Stack.peek();
        if (music.Sound == null) {
          music.Sound = Castle.Utilities.casSound.makeSound(casSoundManager_Unity.getSoundManager(), music.UID, music.ResourcePath, "MUSIC");
        }
        music.Sound.pause();
      }
    }

    public static void stop() {
      if (Stack != null && Stack.peek() != null) {
        BackgroundMusicModel music = Stack.peek();
        if (music.Sound == null) {
          music.Sound = Castle.Utilities.casSound.makeSound(casSoundManager_Unity.getSoundManager(), music.UID, music.ResourcePath, "MUSIC");
        }
        music.Sound.stop();
      }
    }
  }
}
