// The FAQ page needs no script.
