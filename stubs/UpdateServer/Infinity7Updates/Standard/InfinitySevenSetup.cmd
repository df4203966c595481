@echo off
rem Stand-in for the Sierra Infinity 7 installer on the update server, which cannot be had here (see README).
rem PluginHelper downloads it and starts it, and the program closes for it; it installs nothing.
echo This is a stand-in for the Sierra Infinity 7.2 installer. It installs nothing.
echo Start InfinitySeven.exe again and answer Cancel to the update offer to go on.
pause
