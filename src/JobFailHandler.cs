internal delegate void JobFailHandler<T>(T job, ErrorInfo error);
