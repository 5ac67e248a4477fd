internal delegate void ReleaseAction<T>(T reference);
