// Stand-in for the Android immersive-mode plugin: AddCurrentActivity sets the flag, Clear clears it.
public static class ImmersiveMode {
    public static bool immersive;

    public static void AddCurrentActivity() {
        immersive = true;
    }

    public static void Clear() {
        immersive = false;
    }
}
