namespace SelnoRa.Model {
    /// <summary>
    /// Online is the default value, so an unset state shows the race according to its visibility.
    /// </summary>
    public enum PublishState {
        Online,     // Race is displayed according to its visibility.
        Hidden,     // Racer is always hidden.
        Postponed,  // Racer is always hidden but to be published at scheduled time.
        Public = Online, Published = Online, Unpublished = Hidden,
    }
}
