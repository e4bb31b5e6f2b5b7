@echo off
taskkill /f /im AutoPkEngine.exe >nul 2>&1
exit /b 0
