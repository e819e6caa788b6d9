// Stand-in for Blazorise's script: what the bar asks of the browser.
window.blazorise = {
    isNarrowerThan: width => window.innerWidth < width
};
