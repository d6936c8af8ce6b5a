/*
 * PPSpriteBundle lives in RalteNex; this lets the files that don't import RalteNex name it too.
 */
global using PPSpriteBundle = RalteNex.PPSpriteBundle;
