/// <summary>Draws over a component's content after it drew itself (in scrolled coordinates, over the content rectangle).</summary>
internal delegate void LayoutCallback(RenderContext context, GuiComponent component, Rect content);
