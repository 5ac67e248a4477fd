// The name the pyramid dataset gives the failure of a finished task.
global using aav = TaskFailedException;
