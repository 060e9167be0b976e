/*
 * Declares two text display axes and five anchor positions for placement.
 */
using UnityEngine;

public enum TextDisplayAxis { HORIZONTAL, VERTICAL }
public enum OBJ_POS { CENTER, TOP_LEFT, TOP_RIGHT, BOTTOM_RIGHT, BOTTOM_LEFT }
