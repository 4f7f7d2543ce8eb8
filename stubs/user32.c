/* Stand-in for user32.dll, the Windows input API, as far as the BitLocker screens (part 013) call it:
   mouse_event, with which a screen clicks once on its own window when first shown so that a screen
   reader reads it. There is no Windows input queue here: the click is taken and dropped. */
void mouse_event(unsigned int dwFlags, unsigned int dx, unsigned int dy, unsigned int dwData, unsigned long dwExtraInfo)
{
}
