internal delegate void JobStartHandler<T>(T job);
