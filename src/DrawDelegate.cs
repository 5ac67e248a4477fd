internal delegate void DrawDelegate(RenderContext context);
