@echo off
rem Starts the scheduling engine stand-in (AutoPkEngine.exe in the program folder) and returns.
start "" /b ..\AutoPkEngine.exe application.properties
