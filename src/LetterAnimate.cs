/*
 * Options for letter animation: what to do on finish, playback state, which letters, words or
 * lines to target, how play items are assigned, the unit to animate per, and event timing.
 */
using UnityEngine;

public enum ON_FINISH_ACTION { NONE, DISABLE_OBJECT, DESTROY_OBJECT, RESET_ANIMATION }
public enum LETTER_ANIMATION_STATE { PLAYING, STOPPED, WAITING }
public enum LETTERS_TO_ANIMATE 
{	
	ALL_LETTERS, FIRST_LETTER, FIRST_LETTER_WORDS, FIRST_LETTER_LINES,
	LAST_LETTER, LAST_LETTER_WORDS, LAST_LETTER_LINES,
	CUSTOM, 
	FIRST_WORD, LAST_WORD, NTH_WORD,
	FIRST_LINE, LAST_LINE, NTH_LINE
}
public enum PLAY_ITEM_ASSIGNMENT { PER_LETTER, CUSTOM }
public enum AnimatePerOptions { LETTER, WORD, LINE}

public enum PLAY_ITEM_EVENTS { ON_START, ON_FINISH }
