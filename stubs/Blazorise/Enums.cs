namespace Blazorise
{
    public enum Breakpoint { None, Tablet, Desktop }

    public enum Background { None, Light }

    public enum ThemeContrast { None, Light }

    public enum BarMode { Horizontal, VerticalInline }

    public enum BarCollapseMode { Hide, Small }

    public enum Color { None, Primary, Danger }

    /// <summary>
    /// Blazorise's own IconName has far more values.
    /// </summary>
    public enum IconName { Code, Braille, Folder, Info, Dashboard, Edit, InfoCircle, Search, Flask, PuzzlePiece, Gavel, Desktop, Wrench }
}
