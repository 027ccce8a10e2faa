// claimed by o11editor
