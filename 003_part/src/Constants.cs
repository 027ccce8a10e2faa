// claimed by o7core
