internal delegate void JobCompleteHandler<T>(T job);
