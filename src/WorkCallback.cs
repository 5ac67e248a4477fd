internal delegate TResult WorkCallback<T, TResult>(T input);
